using System;
using System.Drawing;
using System.Windows.Forms;

namespace Arcade {
    public partial class GameForm:Form {
        /// <summary>
        /// Per-frame update for one slot, switching on state: 0 slides in and bobs, 1 waits, 2 drifts off,
        /// 3 shows the score or 1UP popup and then pays out.
        /// </summary>
        void UpdateBonusTarget(int slot) {
            switch (state[slot]) {
                case 0:
                    // Moves left 128 per frame but never past the stop column held in Param.
                    posX[slot]-=128;
                    posY[slot]+=ExtraA[slot];
                    if (posX[slot]<Param[slot]) {
                        posX[slot]=Param[slot];
                    }
                    // ExtraA eases toward ExtraB in steps of 16; once equal, ExtraB is negated, so the vertical speed
                    // swings back and forth. This only settles if ExtraB is a multiple of 16.
                    if (ExtraA[slot]<ExtraB[slot]) {
                        ExtraA[slot]+=16;
                    } else if (ExtraA[slot]>ExtraB[slot]) {
                        ExtraA[slot]-=16;
                    } else {
                        ExtraB[slot]=-ExtraB[slot];
                    }
                    // Leaves the approach only while shipPhase is 4.
                    if (shipPhase==4) {
                        state[slot]=1;
                    }
                    break;
                case 1:
                    // A hit here turns the slot into a popup. The reward grows with each one: 1000, 1500, 2000 and so
                    // on, from SpawnArgs[1].
                    if (HitBy[slot]!=-1) {
                        posY[slot]=5120;
                        scoreValue[slot]=SpawnArgs[1]*500+1000;
                        state[slot]=3;
                        // Param becomes the popup lifetime, 80 frames plus 4 per earlier hit.
                        Param[slot]=SpawnArgs[1]*4+80;
                        SpawnArgs[1]++;
                    }
                    // This is checked after the hit branch. A hit on the same frame that shipPhase leaves 4 ends in
                    // state 2, not 3.
                    if (shipPhase!=4) {
                        state[slot]=2;
                    }
                    break;
                case 2:
                    posY[slot]+=ExtraA[slot];
                    if (ExtraA[slot]<ExtraB[slot]) {
                        ExtraA[slot]+=16;
                    } else if (ExtraA[slot]>ExtraB[slot]) {
                        ExtraA[slot]-=16;
                    }
                    // The count in SpawnArgs[0] drops on every frame the slot is off screen, not just once.
                    if (posY[slot]<-512 || posY[slot]>5120) {
                        SpawnArgs[0]-=1;
                    }
                    break;
                case 3:
                    if (Param[slot]>0) {
                        Param[slot]--;
                        // The text is drawn only on even frames, which makes the popup flicker.
                        if ((frameCounter&1)==0) {
                            if (AnimFrame[slot]==0) {
                                // Positions are in 1/16 pixel units, so dividing by 16 gives the screen pixel.
                                DrawShadowedText(""+scoreValue[slot],posX[slot]/16-6,151,Color.Cyan,Color.Navy);
                            } else {
                                DrawShadowedText("1UP",posX[slot]/16-6,151,Color.Yellow,Color.Red);
                            }
                        }
                    } else {
                        if (AnimFrame[slot]==0) {
                            PlaySoundEffect(22,5);
                            AddScore(scoreValue[slot]);
                        } else {
                            PlaySoundEffect(6,5);
                            // Extra lives are capped at 9. A life picked up at the cap still plays the sound.
                            if (lives<9) {
                                lives++;
                            }
                        }
                        // Sending X to 99999 moves the slot off the field, which appears to be how sprites are retired.
                        posX[slot]=99999;
                        SpawnArgs[0]-=1;
                    }
                    break;
            }
        }

        void SpawnWalker(int slot) {
            int timerValue;
            int points;
            // Only SpawnArgs[1]==0 gives a scoring enemy. Any other value gives 0 points and a timer of -1.
            if (SpawnArgs[1]==0) {
                timerValue=10;
                points=100;
            } else {
                timerValue=-1;
                points=0;
            }
            posX[slot]=10240;
            posY[slot]=SpawnArgs[0];
            spriteKind[slot]=33;
            HitWidth[slot]=32;
            AnimFrame[slot]=0;
            Health[slot]=timerValue;
            scoreValue[slot]=points;
            state[slot]=SpawnArgs[1];
            TemplateId[slot]=9472;
            activeSlot=slot;
        }

        /// <summary>
        /// A positive state counts frames down and removes the sprite when it reaches 0. At 0 or below it
        /// scrolls left forever.
        /// </summary>
        void UpdateWalker(int slot) {
            if (state[slot]>0) {
                state[slot]--;
                if (state[slot]==0) {
                    posX[slot]=99999;
                }
            } else {
                posX[slot]-=64;
            }
        }

        void SpawnTerrain(int slot) {
            int width;
            int frame;
            // A negative SpawnArgs[1] picks the wide variant at frame 0. Otherwise SpawnArgs[1] itself is the
            // frame.
            if (SpawnArgs[1]<0) {
                width=384;
                frame=0;
            } else {
                width=320;
                frame=SpawnArgs[1];
            }
            posX[slot]=10240;
            posY[slot]=SpawnArgs[0];
            spriteKind[slot]=34;
            HitWidth[slot]=width;
            AnimFrame[slot]=frame;
            Health[slot]=99999;
            scoreValue[slot]=0;
            TemplateId[slot]=9728;
        }

        void UpdateTerrain(int slot) {
            posX[slot]-=64;
        }

        void SpawnHangingGun(int slot) {
            posX[slot]=10240;
            posY[slot]=SpawnArgs[0];
            spriteKind[slot]=35;
            HitWidth[slot]=64;
            AnimFrame[slot]=0;
            Health[slot]=99999;
            scoreValue[slot]=500;
            state[slot]=-32;
            // The gravity step comes from the slot number, so the value lies in 8..23.
            Param[slot]=(slot&15)+8;
            TemplateId[slot]=9984;
            activeSlot=slot;
        }

        void UpdateHangingGun(int slot) {
            posX[slot]-=64;
            // A Health of 99999 marks the item before it is released. The item falls only after a hit sets
            // Health to -1.
            if (Health[slot]==99999) {
                if (posX[slot]<9856) {
                    if (HitBy[slot]!=-1) {
                        Health[slot]=-1;
                    }
                    // Points are paid only when the hit came from slot 14.
                    if (HitBy[slot]==14) {
                        AddScore(scoreValue[slot]);
                    }
                } else {
                    // Until it passes x 9856, the item fires a straight leftward shot on every frame.
                    activeSlot=slot;
                    ShotDeltaX=-128;
                    ShotDeltaY=0;
                }
            } else {
                // Falls with an upward start speed of -32 plus Param each frame, which gives a parabolic arc.
                posY[slot]+=state[slot];
                state[slot]+=Param[slot];
            }
        }

        void SpawnGrower(int slot) {
            posX[slot]=SpawnArgs[0];
            posY[slot]=SpawnArgs[1];
            spriteKind[slot]=19;
            HitWidth[slot]=0;
            AnimFrame[slot]=64;
            Health[slot]=-1;
            scoreValue[slot]=100;
            state[slot]=0;
            Param[slot]=0;
            TemplateId[slot]=10240;
            activeSlot=slot;
        }

        void UpdateGrower(int slot) {
            posX[slot]-=8;
            switch (state[slot]) {
                case 0:
                    // Grows 4 per frame up to a width of 32, while shifting left to stay anchored.
                    if (HitWidth[slot]<32) {
                        posX[slot]-=64;
                        HitWidth[slot]+=4;
                    } else {
                        AnimFrame[slot]=0;
                        Health[slot]=10;
                        state[slot]=1;
                        Param[slot]=128;
                    }
                    break;
                case 1:
                    if (Param[slot]>0) {
                        Param[slot]--;
                        if ((frameCounter&1)==0) {
                            if (AnimFrame[slot]<32) {
                                AnimFrame[slot]+=32;
                            } else {
                                AnimFrame[slot]=0;
                            }
                        }
                        // Param counts down from 128, so the shot is fired once, halfway through.
                        if (Param[slot]==64) {
                            AimAtTarget(0,slot);
                        }
                    } else {
                        AnimFrame[slot]=64;
                        Health[slot]=-1;
                        state[slot]=2;
                    }
                    break;
                case 2:
                    if (HitWidth[slot]>4) {
                        posX[slot]+=64;
                        HitWidth[slot]-=4;
                    } else {
                        posX[slot]=99999;
                    }
                    break;
            }
        }

        void SpawnColumn(int slot) {
            int frame;
            if (SpawnArgs[0]<5120) {
                frame=288;
            } else {
                frame=0;
            }
            posX[slot]=SpawnArgs[0];
            posY[slot]=5120;
            spriteKind[slot]=34;
            HitWidth[slot]=96;
            AnimFrame[slot]=frame;
            Health[slot]=99999;
            scoreValue[slot]=0;
            TemplateId[slot]=10496;
        }

        void UpdateColumn(int slot) {
            posY[slot]-=32;
        }

        void SpawnFireball(int slot) {
            posX[slot]=SpawnArgs[0];
            posY[slot]=5120;
            spriteKind[slot]=16;
            HitWidth[slot]=32;
            AnimFrame[slot]=128;
            Health[slot]=20;
            scoreValue[slot]=100;
            state[slot]=0;
            TemplateId[slot]=12288;
            activeSlot=slot;
        }

        void UpdateFireball(int slot) {
            int speed;
            int frame;
            // State/4 picks the speed tier, so speed slows every 4 steps: 80, 64, 48, then 32.
            switch (state[slot]>>2) {
                case 0:
                    speed=80;
                    frame=128;
                    break;
                case 1:
                    speed=64;
                    frame=64;
                    break;
                case 2:
                    speed=48;
                    frame=0;
                    break;
                default:
                    speed=32;
                    frame=448;
                    break;
            }
            if ((frameCounter&3)<=1) {
                frame+=32;
            }
            posY[slot]-=speed;
            AnimFrame[slot]=frame;
            if (posY[slot]<2560) {
                // State rises only while the sprite is above y 2560, and stops at 15. The shot at 15 therefore
                // fires just once.
                if (state[slot]<15) {
                    state[slot]++;
                    if (state[slot]==15) {
                        AimAtTarget(0,slot);
                    }
                }
            }
        }

        void SpawnCloud(int slot) {
            posX[slot]=10240;
            posY[slot]=SpawnArgs[0];
            spriteKind[slot]=18;
            HitWidth[slot]=40;
            AnimFrame[slot]=0;
            Health[slot]=99999;
            scoreValue[slot]=100;
            state[slot]=0;
            Param[slot]=0;
            TemplateId[slot]=12544;
            activeSlot=slot;
        }

        void UpdateCloud(int slot) {
            switch (state[slot]) {
                case 0:
                    posX[slot]-=Param[slot];
                    if (Param[slot]<192) {
                        Param[slot]+=16;
                    } else {
                        // The sprite brakes only once it reaches top speed with X still at or beyond 3840.
                        if (posX[slot]>=3840) {
                            state[slot]=1;
                        }
                    }
                    break;
                case 1:
                    posX[slot]-=Param[slot];
                    if (Param[slot]>0) {
                        Param[slot]-=16;
                    } else {
                        Health[slot]=10;
                        state[slot]=2;
                        Param[slot]=24;
                    }
                    break;
                case 2:
                    posX[slot]+=16;
                    if (Param[slot]>0) {
                        Param[slot]--;
                        // Param counts down from 24, so the frame advances on every second frame. AnimFrame cycles 120,
                        // 160, 120, firing each time it returns to 120.
                        if ((Param[slot]&1)==0) {
                            if (AnimFrame[slot]<160) {
                                AnimFrame[slot]+=40;
                            } else {
                                AnimFrame[slot]=120;
                            }
                            if (AnimFrame[slot]==120) {
                                AimAtTarget(0,slot);
                            }
                        }
                    } else {
                        state[slot]=3;
                        Param[slot]=8;
                    }
                    break;
                case 3:
                    posX[slot]+=16;
                    if (Param[slot]>0) {
                        Param[slot]--;
                        if ((Param[slot]&1)==0) {
                            if (AnimFrame[slot]>0) {
                                AnimFrame[slot]-=40;
                            }
                        }
                    } else {
                        Health[slot]=99999;
                        state[slot]=0;
                        Param[slot]=0;
                    }
                    break;
            }
        }

        void SpawnMirror(int slot) {
            posX[slot]=10240;
            posY[slot]=0;
            spriteKind[slot]=36;
            HitWidth[slot]=64;
            AnimFrame[slot]=0;
            Health[slot]=99999;
            scoreValue[slot]=100;
            TemplateId[slot]=12800;
            activeSlot=slot;
        }

        void UpdateMirror(int slot) {
            if (posX[slot]<SpawnArgs[3]) {
                posX[slot]+=32;
            } else if (posX[slot]>SpawnArgs[3]) {
                posX[slot]-=32;
            }
            // Mirror X sets the mirrored strip width. For example, X 9600 gives 640 - 600 - 4 = 36, and it is clamped at
            // 0.
            mirrorWidth=WindowWidth-posX[slot]/16-4;
            if (mirrorWidth<0) {
                mirrorWidth=0;
            }
            // A hit from slots 3 to 7 pays out and clears the mirror. This repeats on every frame that
            // HitBy stays in range.
            if (HitBy[slot]>=3 && HitBy[slot]<=7) {
                PlaySoundEffect(22,22);
                AddScore(scoreValue[slot]);
                mirrorWidth=0;
                activeSlot=slot;
            }
        }

        void SpawnMirrorItem(int slot) {
            posX[slot]=0;
            posY[slot]=0;
            spriteKind[slot]=-1;
            HitWidth[slot]=0;
            AnimFrame[slot]=0;
            Health[slot]=-1;
            scoreValue[slot]=0;
            // The slot remembers its owner, and the owner's TemplateId at that moment. This lets a later
            // change of template be detected.
            state[slot]=activeSlot;
            Param[slot]=TemplateId[activeSlot];
            TemplateId[slot]=12801;
        }

        void UpdateMirrorItem(int slot) {
            int owner=state[slot];
            // The drop happens only once, when the owner is still the active slot and unchanged. Clearing
            // activeSlot stops a second carrier from taking it.
            if (activeSlot==owner && TemplateId[owner]==Param[slot] && spriteKind[slot]==-1) {
                posX[slot]=posX[owner];
                posY[slot]=2560;
                spriteKind[slot]=6;
                HitWidth[slot]=48;
                AnimFrame[slot]=96;
                Health[slot]=0;
                activeSlot=-1;
            }
            if (spriteKind[slot]!=-1) {
                if (Health[slot]==0) {
                    if (HitBy[slot]==-1) {
                        posX[slot]-=320;
                        if (posX[slot]<-768) {
                            spriteKind[slot]=-1;
                        }
                    } else {
                        posY[slot]-=128;
                        spriteKind[slot]=10;
                        HitWidth[slot]=24;
                        AnimFrame[slot]=0;
                        Health[slot]=-1;
                        if (posX[slot]<-384) {
                            posX[slot]=-384;
                        }
                    }
                } else {
                    // A non-zero Health means the dropped item has turned into a shot, so it is cleared on the next
                    // frame.
                    spriteKind[slot]=-1;
                }
            } else {
                // If the owner was replaced before the drop, this slot retires itself.
                if (TemplateId[owner]!=Param[slot]) {
                    posX[slot]=99999;
                    spriteKind[slot]=6;
                }
            }
        }

        void SpawnOrbitHub(int slot) {
            posX[slot]=10240;
            posY[slot]=2304;
            spriteKind[slot]=13;
            HitWidth[slot]=40;
            AnimFrame[slot]=0;
            Health[slot]=99999;
            scoreValue[slot]=500;
            state[slot]=0;
            Param[slot]=-352;
            ExtraA[slot]=0;
            TemplateId[slot]=13056;
            SpawnArgs[0]=slot;
            activeSlot=slot;
        }

        void UpdateOrbitHub(int slot) {
            switch (state[slot]) {
                case 0:
                    posX[slot]+=Param[slot];
                    if (Param[slot]<32) {
                        Param[slot]+=16;
                    } else {
                        state[slot]=1;
                    }
                    break;
                case 1:
                    posX[slot]+=32;
                    if (posX[slot]>7040) {
                        posX[slot]=7040;
                    }
                    if (ExtraA[slot]<60) {
                        ExtraA[slot]+=2;
                    } else {
                        Health[slot]=50;
                        state[slot]=2;
                        // The low bit of the score decides whether the enemy starts moving up or down.
                        if ((score&1)==0) {
                            Param[slot]=-32;
                        } else {
                            Param[slot]=32;
                        }
                    }
                    break;
                case 2:
                    posX[slot]-=2;
                    posY[slot]+=Param[slot];
                    if (posX[slot]<1216) {
                        posX[slot]=1216;
                    }
                    if (posY[slot]<1280) {
                        Param[slot]=32;
                    } else if (posY[slot]>3328) {
                        Param[slot]=-32;
                    }
                    // Fires one shot every 16 frames.
                    if ((frameCounter&15)==0) {
                        activeSlot=slot;
                        ShotDeltaX=-160;
                        ShotDeltaY=0;
                    }
                    break;
            }
            if ((frameCounter&1)==0) {
                if (AnimFrame[slot]<40) {
                    AnimFrame[slot]+=40;
                } else {
                    AnimFrame[slot]=0;
                }
            }
        }

        void SpawnOrbiter(int slot) {
            posX[slot]=0;
            posY[slot]=0;
            spriteKind[slot]=15;
            HitWidth[slot]=32;
            AnimFrame[slot]=0;
            Health[slot]=100;
            scoreValue[slot]=100;
            state[slot]=SpawnArgs[0];
            Param[slot]=SpawnArgs[1];
            ExtraA[slot]=-128;
            TemplateId[slot]=13057;
        }

        void UpdateOrbiter(int slot) {
            int owner=state[slot];
            int angle;
            int radius;
            int centerX;
            int centerY;
            int orbitX;
            int orbitY;
            // The sprite orbits only while its owner is still template 13056. It uses the owner's ExtraA as
            // the radius in pixels, scaled by 16 to position units. Otherwise it falls away with gravity.
            if (TemplateId[owner]==13056) {
                angle=Param[slot];
                radius=ExtraA[owner];
                centerX=posX[owner]+64;
                centerY=posY[owner];
                // Angle is in degrees and advances 10 per frame, so one lap takes 36 frames.
                orbitX=(int)(Math.Cos(angle*Math.PI/180d)*radius*16d);
                orbitY=(int)(Math.Sin(angle*Math.PI/180d)*radius*16d);
                orbitX+=centerX;
                orbitY+=centerY;
                if (orbitX>10240) {
                    orbitX=10240;
                }
                posX[slot]=orbitX;
                posY[slot]=orbitY;
                Param[slot]+=10;
                if (Param[slot]>=360) {
                    Param[slot]-=360;
                }
            } else {
                posY[slot]+=ExtraA[slot];
                ExtraA[slot]+=16;
            }
            if (AnimFrame[slot]<160) {
                AnimFrame[slot]+=32;
            } else {
                AnimFrame[slot]=0;
            }
        }

        void SpawnLaserWall(int slot) {
            posX[slot]=10240;
            posY[slot]=0;
            spriteKind[slot]=37;
            HitWidth[slot]=64;
            AnimFrame[slot]=0;
            Health[slot]=-1;
            scoreValue[slot]=0;
            TemplateId[slot]=13312;
        }

        void UpdateLaserWall(int slot) {
            posX[slot]-=32;
            posY[slot]=0;
            HitWidth[slot]=64;
            if (ImageIndex[14]!=-1) {
                int distance;
                // Width shrinks to the pixel distance from slot 14's anchor, at most 64. At distance 0 or less the
                // sprite is moved below the field.
                distance=(AnchorX[14]-posX[slot])/16;
                if (distance<=0) {
                    posY[slot]=5120;
                } else if (distance<=64) {
                    HitWidth[slot]=distance;
                }
            }
        }

        void SpawnWrapStar(int slot) {
            posX[slot]=10240;
            posY[slot]=SpawnArgs[0];
            spriteKind[slot]=14;
            HitWidth[slot]=32;
            AnimFrame[slot]=0;
            Health[slot]=20;
            scoreValue[slot]=100;
            state[slot]=SpawnArgs[1];
            TemplateId[slot]=13313;
            activeSlot=slot;
        }

        void UpdateWrapStar(int slot) {
            posX[slot]-=32;
            posY[slot]+=state[slot];
            // Leaving the top or bottom wraps the sprite to the other edge.
            if (posY[slot]<-512) {
                posY[slot]=5120;
            } else if (posY[slot]>5120) {
                posY[slot]=-512;
            }
            if (AnimFrame[slot]<224) {
                AnimFrame[slot]+=32;
            } else {
                AnimFrame[slot]=0;
            }
            if ((frameCounter&15)==0) {
                if (posX[slot]>=6400) {
                    AimAtTarget(0,slot);
                }
            }
        }

        void SpawnSentry(int slot) {
            posX[slot]=10240;
            posY[slot]=SpawnArgs[0];
            spriteKind[slot]=33;
            HitWidth[slot]=32;
            AnimFrame[slot]=0;
            Health[slot]=80;
            scoreValue[slot]=500;
            TemplateId[slot]=13568;
            activeSlot=slot;
        }

        void UpdateSentry(int slot) {
            int phase;
            if (posX[slot]<SpawnArgs[3]) {
                posX[slot]+=16;
            } else if (posX[slot]>SpawnArgs[3]) {
                posX[slot]-=16;
            } else {
                if (posY[slot]<2304) {
                    phase=0;
                } else {
                    phase=63;
                }
                // Fires once every 128 frames. Sprites in the lower half fire 63 frames out of phase with those in
                // the upper half.
                if ((frameCounter&127)==phase) {
                    PlaySoundEffect(20,20);
                    posX[slot]+=64;
                    if (laserStage==2) {
                        AimAtTarget(0,slot);
                    } else {
                        activeSlot=slot;
                        ShotDeltaX=-128;
                        ShotDeltaY=0;
                    }
                }
            }
        }

        void SpawnPlatform(int slot) {
            posX[slot]=10240;
            posY[slot]=SpawnArgs[1];
            spriteKind[slot]=19;
            HitWidth[slot]=32;
            AnimFrame[slot]=0;
            Health[slot]=-1;
            scoreValue[slot]=100;
            state[slot]=SpawnArgs[0];
            Param[slot]=SpawnArgs[2];
            ExtraA[slot]=0;
            ExtraB[slot]=0;
            TemplateId[slot]=13824;
            // Each spawn moves the next Y down by 768, wrapping by -4096 from 4096 on. The start delay grows
            // by 6 each time.
            if (SpawnArgs[1]<4096) {
                SpawnArgs[1]+=768;
            } else {
                SpawnArgs[1]-=4096;
            }
            SpawnArgs[2]+=6;
        }

        void UpdatePlatform(int slot) {
            int owner=state[slot];
            if (Health[slot]==-1) {
                if (Param[slot]>0) {
                    // The delay counts down only while laserStage is 2. The aim is taken once and then stored as this
                    // sprite's own velocity.
                    if (laserStage==2) {
                        Param[slot]--;
                    }
                } else {
                    AimAtTarget(0,slot);
                    Health[slot]=50;
                    ExtraA[slot]=ShotDeltaX;
                    ExtraB[slot]=ShotDeltaY;
                    activeSlot=-1;
                }
                if (TemplateId[owner]!=13824) {
                    posX[slot]=99999;
                }
            } else {
                // It keeps the aimed velocity until X reaches 7808, and then just drifts left.
                if (posX[slot]>7808) {
                    posX[slot]+=ExtraA[slot];
                    posY[slot]+=ExtraB[slot];
                } else {
                    posX[slot]-=16;
                }
            }
            if ((frameCounter&1)==0) {
                AnimFrame[slot]=RandomRange(0,1)*32;
            }
        }

        void SpawnHopper(int slot) {
            posX[slot]=SpawnArgs[0];
            posY[slot]=5120;
            spriteKind[slot]=12;
            HitWidth[slot]=32;
            AnimFrame[slot]=0;
            Health[slot]=10;
            scoreValue[slot]=100;
            state[slot]=0;
            Param[slot]=0;
            ExtraA[slot]=SpawnArgs[1];
            ExtraB[slot]=SpawnArgs[2];
            TemplateId[slot]=14080;
            activeSlot=slot;
        }

        void UpdateHopper(int slot) {
            int frame=0;
            switch (state[slot]) {
                case 0:
                    posX[slot]+=ExtraA[slot];
                    if (Param[slot]>0) {
                        Param[slot]--;
                    } else {
                        state[slot]=1;
                        Param[slot]=ExtraB[slot];
                    }
                    break;
                case 1:
                    posX[slot]+=ExtraA[slot];
                    posY[slot]+=Param[slot];
                    Param[slot]+=8;
                    if (posY[slot]<5120) {
                        if (Param[slot]<0) {
                            frame=64;
                        } else if (Param[slot]>64) {
                            frame=128;
                        }
                        if ((frameCounter&7)==0) {
                            if (posX[slot]>=3840) {
                                AimAtTarget(0,slot);
                            }
                        }
                    } else {
                        // Landing clamps Y, then waits 7 frames before the next hop. ExtraB is the launch speed.
                        posY[slot]=5120;
                        state[slot]=0;
                        Param[slot]=7;
                    }
                    break;
            }
            if ((frameCounter&3)<=1) {
                frame+=32;
            }
            AnimFrame[slot]=frame;
        }

        void SpawnSweepBeam(int slot) {
            posX[slot]=7936;
            posY[slot]=SpawnArgs[1];
            spriteKind[slot]=38;
            HitWidth[slot]=80;
            AnimFrame[slot]=0;
            Health[slot]=99999;
            scoreValue[slot]=100;
            state[slot]=0;
            Param[slot]=SpawnArgs[2];
            ExtraA[slot]=-1;
            ExtraB[slot]=63;
            TemplateId[slot]=14336;
            SpawnArgs[0]=slot;
        }

        void UpdateSweepBeam(int slot) {
            Color beamColor;
            int shade;
            int beamX;
            int beamY;
            int pattern;
            if (posY[slot]<1536) {
                posY[slot]+=32;
            } else if (posY[slot]>1536) {
                posY[slot]-=32;
            }
            // The blue channel pulses with the frame count: shade = 255 - (frameCounter*8 mod 256).
            shade=frameCounter<<3&255^255;
            beamColor=Color.FromArgb(0,shade,255);
            switch (state[slot]) {
                case 0:
                    beamX=posX[slot]/16-1;
                    beamY=posY[slot]/16+16;
                    using (var pen=new Pen(beamColor)) Canvas.DrawLine(pen,beamX,beamY,beamX,beamY+95);
                    if (Param[slot]>0) {
                        Param[slot]--;
                    } else {
                        PlaySoundEffect(23,22);
                        state[slot]=1;
                        // Param switches from a countdown to the sweep column in pixels.
                        Param[slot]=beamX;
                    }
                    break;
                case 1:
                    if (Param[slot]>0) {
                        // The sweep pauses while something is hit.
                        if (HitBy[slot]==-1) {
                            Param[slot]-=3;
                        }
                        beamX=Param[slot];
                        if (beamX<96) {
                            beamColor=Color.FromArgb(255,shade,0);
                        }
                        using (var pen=new Pen(beamColor)) Canvas.DrawLine(pen,beamX,0,beamX,319);
                    } else {
                        PlaySoundEffect(20,20);
                        Health[slot]=-1;
                        state[slot]=2;
                        Param[slot]=128;
                    }
                    break;
                case 2:
                    posX[slot]+=Param[slot];
                    if (Param[slot]>32) {
                        Param[slot]-=16;
                    }
                    break;
            }
            if (state[slot]<=1) {
                if (HitBy[slot]>=3 && HitBy[slot]<=11) {
                    PlaySoundEffect(22,22);
                    AddScore(scoreValue[slot]);
                    // The first hit picks a start index 1..11, and later hits step by 1 or 2 mod 12. The index selects
                    // a 6-bit mask.
                    if (ExtraA[slot]==-1) {
                        ExtraA[slot]=frameCounter%11+1;
                    } else {
                        ExtraA[slot]+=(frameCounter&1)+1;
                        if (ExtraA[slot]>=12) {
                            ExtraA[slot]-=12;
                        }
                    }
                }
                // shipPhase 10 forces index 3 on every frame.
                if (shipPhase==10) {
                    ExtraA[slot]=3;
                }
                switch (ExtraA[slot]) {
                    case 0:
                        pattern=63;
                        break;
                    case 1:
                        pattern=58;
                        break;
                    case 2:
                        pattern=23;
                        break;
                    case 3:
                        pattern=45;
                        break;
                    case 4:
                        pattern=47;
                        break;
                    case 5:
                        pattern=61;
                        break;
                    case 6:
                        pattern=51;
                        break;
                    case 7:
                        pattern=44;
                        break;
                    case 8:
                        pattern=30;
                        break;
                    case 9:
                        pattern=27;
                        break;
                    case 10:
                        pattern=54;
                        break;
                    case 11:
                        pattern=13;
                        break;
                    default:
                        pattern=63;
                        break;
                }
                ExtraB[slot]=pattern;
            }
        }

        void SpawnPanelCell(int slot) {
            posX[slot]=0;
            posY[slot]=0;
            spriteKind[slot]=39;
            HitWidth[slot]=32;
            AnimFrame[slot]=0;
            Health[slot]=99999;
            scoreValue[slot]=0;
            state[slot]=SpawnArgs[0];
            Param[slot]=SpawnArgs[1];
            ExtraA[slot]=63;
            ExtraB[slot]=0;
            TemplateId[slot]=14337;
            SpawnArgs[1]++;
        }

        void UpdatePanelCell(int slot) {
            int leader=state[slot];
            int offsetX, offsetY, mask;
            // The leader counts only while it is template 14336 in state 0 or 1. Otherwise the follower just
            // scrolls away.
            if (!(TemplateId[leader]==14336 && state[leader]<2)) {
                leader=-1;
            }
            if (leader==-1) {
                posX[slot]-=96;
            } else {
                // A change in the leader's mask starts a 4-frame highlight.
                if (ExtraA[slot]!=ExtraB[leader]) {
                    ExtraA[slot]=ExtraB[leader];
                    ExtraB[slot]=4;
                }
                // Param picks one of six cells in a 2x3 grid. Each cell shows only while its bit is set in the
                // mask, and is hidden below the field when cleared.
                switch (Param[slot]) {
                    case 0:
                        offsetX=0;
                        offsetY=256;
                        mask=1;
                        break;
                    case 1:
                        offsetX=0;
                        offsetY=768;
                        mask=2;
                        break;
                    case 2:
                        offsetX=0;
                        offsetY=1280;
                        mask=4;
                        break;
                    case 3:
                        offsetX=512;
                        offsetY=256;
                        mask=8;
                        break;
                    case 4:
                        offsetX=512;
                        offsetY=768;
                        mask=16;
                        break;
                    case 5:
                        offsetX=512;
                        offsetY=1280;
                        mask=32;
                        break;
                    default:
                        offsetX=0;
                        offsetY=0;
                        mask=0;
                        break;
                }
                offsetX+=posX[leader];
                offsetY+=posY[leader];
                if (offsetY<-512) {
                    offsetY=-512;
                } else if (offsetY>5120) {
                    offsetY=5120;
                }
                if ((ExtraA[slot]&mask)==0) {
                    offsetY=5120;
                }
                posX[slot]=offsetX;
                posY[slot]=offsetY;
            }
            if (ExtraB[slot]>0) {
                ExtraB[slot]--;
                AnimFrame[slot]=32;
            } else {
                AnimFrame[slot]=0;
            }
        }

        void SpawnPole(int slot) {
            int frame;
            if (SpawnArgs[1]<2304) {
                frame=0;
            } else {
                frame=64;
            }
            posX[slot]=10240;
            posY[slot]=SpawnArgs[1];
            spriteKind[slot]=40;
            HitWidth[slot]=32;
            AnimFrame[slot]=0;
            Health[slot]=99999;
            scoreValue[slot]=0;
            state[slot]=0;
            Param[slot]=SpawnArgs[2];
            ExtraA[slot]=frame;
            TemplateId[slot]=14592;
            SpawnArgs[0]=slot;
        }

        void UpdatePole(int slot) {
            int blinkMask=3;
            switch (state[slot]) {
                case 0:
                    if (posX[slot]>Param[slot]) {
                        posX[slot]-=64;
                    } else {
                        posX[slot]+=64;
                        state[slot]=1;
                        Param[slot]=24;
                    }
                    break;
                case 1:
                    blinkMask=1;
                    if (Param[slot]>0) {
                        Param[slot]-=1;
                    } else {
                        PlaySoundEffect(21,21);
                        state[slot]=2;
                        Param[slot]=16;
                    }
                    break;
                case 2:
                    blinkMask=0;
                    if (Param[slot]>0) {
                        Param[slot]-=1;
                    } else {
                        state[slot]=3;
                        Param[slot]=16;
                    }
                    break;
                case 3:
                    blinkMask=1;
                    if (Param[slot]>0) {
                        Param[slot]-=1;
                    } else {
                        posX[slot]-=128;
                        state[slot]=4;
                    }
                    break;
                case 4:
                    posX[slot]-=64;
                    break;
            }
            AnimFrame[slot]=ExtraA[slot];
            if ((frameCounter&blinkMask)==0) {
                AnimFrame[slot]+=32;
            }
        }

        void SpawnPoleBeam(int slot) {
            posX[slot]=0;
            posY[slot]=0;
            spriteKind[slot]=41;
            HitWidth[slot]=16;
            AnimFrame[slot]=0;
            Health[slot]=-1;
            scoreValue[slot]=0;
            state[slot]=SpawnArgs[0];
            TemplateId[slot]=14593;
        }

        void UpdatePoleBeam(int slot) {
            int owner=state[slot];
            int offsetY;
            int timerValue;
            // The offset depends on which half of the screen the owner is in and on its state. State 2 also
            // makes this sprite immune to timing, with 99999.
            if (posY[owner]<2304) {
                switch (state[owner]) {
                    case 1:
                        offsetY=-3888;
                        timerValue=-1;
                        break;
                    case 2:
                        offsetY=448;
                        timerValue=99999;
                        break;
                    default:
                        offsetY=-4608;
                        timerValue=-1;
                        break;
                }
            } else {
                switch (state[owner]) {
                    case 1:
                        offsetY=-208;
                        timerValue=-1;
                        break;
                    case 2:
                        offsetY=-4544;
                        timerValue=99999;
                        break;
                    default:
                        offsetY=512;
                        timerValue=-1;
                        break;
                }
            }
            posX[slot]=posX[owner]+128;
            posY[slot]=posY[owner]+offsetY;
            Health[slot]=timerValue;
            if (posX[slot]>10240) {
                posX[slot]=10240;
            }
            if ((frameCounter&1)==0) {
                if (AnimFrame[slot]<16) {
                    AnimFrame[slot]+=16;
                } else {
                    AnimFrame[slot]=0;
                }
            }
        }

        void SpawnSwayer(int slot) {
            posX[slot]=-512;
            posY[slot]=SpawnArgs[0];
            spriteKind[slot]=14;
            HitWidth[slot]=32;
            AnimFrame[slot]=0;
            Health[slot]=10;
            scoreValue[slot]=100;
            state[slot]=0;
            // ExtraA keeps the original wait, so each vertical leg can reload Param from it.
            Param[slot]=SpawnArgs[1]-1;
            ExtraA[slot]=SpawnArgs[1]-1;
            TemplateId[slot]=16384;
            activeSlot=slot;
        }

        void UpdateSwayer(int slot) {
            switch (state[slot]) {
                case 0:
                    posX[slot]+=80;
                    if (Param[slot]>0) {
                        Param[slot]--;
                    } else {
                        if (posY[slot]<2304) {
                            state[slot]=1;
                        } else {
                            state[slot]=2;
                        }
                    }
                    if (posX[slot]>=3840) {
                        AimAtTarget(0,slot);
                    }
                    break;
                case 1:
                    posY[slot]+=80;
                    if (posY[slot]>=4352) {
                        posY[slot]=4352;
                        state[slot]=0;
                        Param[slot]=ExtraA[slot];
                    }
                    break;
                case 2:
                    posY[slot]-=80;
                    if (posY[slot]<=256) {
                        posY[slot]=256;
                        state[slot]=0;
                        Param[slot]=ExtraA[slot];
                    }
                    break;
            }
            if (AnimFrame[slot]<224) {
                AnimFrame[slot]+=32;
            } else {
                AnimFrame[slot]=0;
            }
        }

        void SpawnWakingStar(int slot) {
            posX[slot]=10240;
            posY[slot]=SpawnArgs[0];
            spriteKind[slot]=18;
            HitWidth[slot]=40;
            AnimFrame[slot]=0;
            Health[slot]=99999;
            scoreValue[slot]=100;
            state[slot]=0;
            TemplateId[slot]=16640;
            activeSlot=slot;
        }
    }
}
