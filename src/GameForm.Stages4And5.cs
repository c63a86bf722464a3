/*
 * Spawn and per-frame update routines for many sprite types. Each one works on a single slot p of
 * shared parallel arrays such as posX, posY, state, Param, ExtraA, ExtraB, Timer, AnimFrame and
 * TemplateId. A spawn method fills the slot, mostly from the SpawnArgs scratch values, and its
 * matching update method then steps the sprite once per frame, usually as a small state machine
 * timed by frameCounter2 that reacts to hits through TargetIndex. Updates act through AddScore,
 * PlaySoundEffect, AimAtTarget, Canvas drawing and the shared activeSlot and ShotDeltaX/Y fields.
 * Several spawns also write SpawnArgs so later spawns form a group: a leader stores its slot in
 * SpawnArgs[0], followers keep it as their owner in state, and each frame they check
 * TemplateId[owner] to see whether the leader is still there, so a leader must be spawned before
 * its followers.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Arcade {
    public partial class GameForm:Form {
        /// <summary>
        /// Four states are kept in state[p]: 0 flies in and bobs, 1 waits for a hit while PhaseCode
        /// is 4, 2 drifts away, and 3 shows the prize label and then pays it. Param, ExtraA and
        /// ExtraB mean different things in different states. SpawnArgs[1] counts collected targets,
        /// and SpawnArgs[0] is lowered when a prize is paid or while a drifting target is out of
        /// range.
        /// </summary>
        void UpdateBonusTarget(int p) {
            switch (state[p]) {
                case 0:
                    // Param is the lowest X the target may reach; moving 128 per frame, it stops
                    // there and keeps bobbing in place.
                    posX[p]-=128;
                    posY[p]+=ExtraA[p];
                    if (posX[p]<Param[p]) {
                        posX[p]=Param[p];
                    }
                    // ExtraA is the vertical speed, stepped 16 per frame toward ExtraB, and ExtraB
                    // is negated only when the two match exactly, so the speed swings between plus
                    // and minus ExtraB. For example, ExtraA 0 and ExtraB 48 reach 48 after 3
                    // frames, then head for -48. A gap that is not a multiple of 16 never matches
                    // and just alternates around ExtraB.
                    if (ExtraA[p]<ExtraB[p]) {
                        ExtraA[p]+=16;
                    } else if (ExtraA[p]>ExtraB[p]) {
                        ExtraA[p]-=16;
                    } else {
                        ExtraB[p]=0-ExtraB[p];
                    }
                    // Leaving state 0 depends only on PhaseCode, not on position.
                    if (PhaseCode==4) {
                        state[p]=1;
                    }
                    break;
                case 1:
                    // A hit turns the target into a prize. With SpawnArgs[1] at 0 it is worth 1000
                    // and shown for 80 frames; each later one adds 500 points and 4 frames, so the
                    // third pays 2000 and shows for 88 frames.
                    if (TargetIndex[p]!=-1) {
                        posY[p]=5120;
                        scoreValue[p]=SpawnArgs[1]*500+1000;
                        state[p]=3;
                        Param[p]=SpawnArgs[1]*4+80;
                        SpawnArgs[1]++;
                    }
                    // This check runs after the hit check, so if PhaseCode leaves 4 on the same
                    // frame as a hit, state ends as 2 and the prize set above is not shown.
                    if (PhaseCode!=4) {
                        state[p]=2;
                    }
                    break;
                case 2:
                    // Same easing as state 0 but with no sign flip, so the speed settles at ExtraB
                    // and the target leaves vertically.
                    posY[p]+=ExtraA[p];
                    if (ExtraA[p]<ExtraB[p]) {
                        ExtraA[p]+=16;
                    } else if (ExtraA[p]>ExtraB[p]) {
                        ExtraA[p]-=16;
                    }
                    // SpawnArgs[0] drops on each frame the target sits outside -512..5120, not
                    // only once.
                    if (posY[p]<0-512 || posY[p]>5120) {
                        SpawnArgs[0]-=1;
                    }
                    break;
                case 3:
                    if (Param[p]>0) {
                        Param[p]--;
                        // The label is drawn only on even frameCounter2 values, so it flashes, at
                        // pixel column posX/16-6 and row 151. AnimFrame picks the prize: 0 shows
                        // and pays scoreValue, and any other value shows 1UP.
                        if ((frameCounter2&1)==0) {
                            if (AnimFrame[p]==0) {
                                DrawShadowedText(""+scoreValue[p],posX[p]/16-6,151,Color.Cyan,Color.Navy);
                            } else {
                                DrawShadowedText("1UP",posX[p]/16-6,151,Color.Yellow,Color.Red);
                            }
                        }
                    } else {
                        // When the countdown ends the prize is paid once: points with sound 22, or
                        // one life with sound 6 only while lives is below 9, so lives never passes
                        // 9 here.
                        if (AnimFrame[p]==0) {
                            PlaySoundEffect(22,5);
                            AddScore(scoreValue[p]);
                        } else {
                            PlaySoundEffect(6,5);
                            if (lives<9) {
                                lives++;
                            }
                        }
                        posX[p]=99999;
                        SpawnArgs[0]-=1;
                    }
                    break;
            }
        }

        /// <summary>
        /// SpawnArgs[1] picks the walker's mode and is stored in state. 0 gives a moving walker
        /// with Timer 10 and 100 points; any other value gives a still one with Timer -1, no
        /// points, and state used as a frame countdown by UpdateWalker. X always starts at 10240
        /// and Y comes from SpawnArgs[0].
        /// </summary>
        void SpawnWalker(int p) {
            int timerValue;
            int points;
            if (SpawnArgs[1]==0) {
                timerValue=10;
                points=100;
            } else {
                timerValue=-1;
                points=0;
            }
            posX[p]=10240;
            posY[p]=SpawnArgs[0];
            spriteKind[p]=33;
            HitWidth[p]=32;
            AnimFrame[p]=0;
            Timer[p]=timerValue;
            scoreValue[p]=points;
            state[p]=SpawnArgs[1];
            TemplateId[p]=9472;
            activeSlot=p;
        }

        /// <summary>
        /// A positive state is a countdown: the walker stays put and its X is set to 99999 on the
        /// frame state reaches 0, so state 3 does this on the third update. A state of 0 or below
        /// moves it left 64 per frame instead.
        /// </summary>
        void UpdateWalker(int p) {
            if (state[p]>0) {
                state[p]--;
                if (state[p]==0) {
                    posX[p]=99999;
                }
            } else {
                posX[p]-=64;
            }
        }

        /// <summary>
        /// A negative SpawnArgs[1] gives the 384-wide variant on frame 0; otherwise SpawnArgs[1]
        /// becomes the animation frame and the width is 320. Unlike most spawns here, it sets
        /// neither state nor activeSlot.
        /// </summary>
        void SpawnTerrain(int p) {
            int width;
            int frame;
            if (SpawnArgs[1]<0) {
                width=384;
                frame=0;
            } else {
                width=320;
                frame=SpawnArgs[1];
            }
            posX[p]=10240;
            posY[p]=SpawnArgs[0];
            spriteKind[p]=34;
            HitWidth[p]=width;
            AnimFrame[p]=frame;
            Timer[p]=99999;
            scoreValue[p]=0;
            TemplateId[p]=9728;
        }

        /// <summary>
        /// Terrain only scrolls left at 64 per frame and has no other behaviour.
        /// </summary>
        void UpdateTerrain(int p) {
            posX[p]-=64;
        }

        /// <summary>
        /// state holds the vertical speed used after release, starting at -32. Param is the
        /// per-frame gain, taken from the slot number so that different slots fall differently:
        /// (p&amp;15)+8 ranges from 8 to 23, and slot 21 gives 5+8=13.
        /// </summary>
        void SpawnHangingGun(int p) {
            posX[p]=10240;
            posY[p]=SpawnArgs[0];
            spriteKind[p]=35;
            HitWidth[p]=64;
            AnimFrame[p]=0;
            Timer[p]=99999;
            scoreValue[p]=500;
            state[p]=-32;
            Param[p]=(p&15)+8;
            TemplateId[p]=9984;
            activeSlot=p;
        }

        void UpdateHangingGun(int p) {
            posX[p]-=64;
            // Timer 99999 marks the gun as still attached, and Timer -1 marks it released and
            // falling.
            if (Timer[p]==99999) {
                // X starts at 10240 and drops 64 per update, so for the first six updates, down to
                // 9856, the gun sets activeSlot and a shot delta of -128,0 each frame. After that
                // it only checks for hits.
                if (posX[p]<9856) {
                    // Any hit releases the gun. A hit whose TargetIndex is 14 also pays
                    // scoreValue, and because Timer is then -1 this branch cannot pay again.
                    if (TargetIndex[p]!=-1) {
                        Timer[p]=-1;
                    }
                    if (TargetIndex[p]==14) {
                        AddScore(scoreValue[p]);
                    }
                } else {
                    activeSlot=p;
                    ShotDeltaX=-128;
                    ShotDeltaY=0;
                }
            } else {
                // Once released, Y moves by state, which grows by Param each frame. With Param 13
                // the steps are -32, -19, -6, 7, 20, so Y first decreases and then increases ever
                // faster.
                posY[p]+=state[p];
                state[p]+=Param[p];
            }
        }

        /// <summary>
        /// The grower starts at the SpawnArgs[0],[1] position with zero width; UpdateGrower then
        /// grows it, holds it and shrinks it.
        /// </summary>
        void SpawnGrower(int p) {
            posX[p]=SpawnArgs[0];
            posY[p]=SpawnArgs[1];
            spriteKind[p]=19;
            HitWidth[p]=0;
            AnimFrame[p]=64;
            Timer[p]=-1;
            scoreValue[p]=100;
            state[p]=0;
            Param[p]=0;
            TemplateId[p]=10240;
            activeSlot=p;
        }

        void UpdateGrower(int p) {
            // This 8-per-frame drift applies in every state, on top of each state's own X steps.
            posX[p]-=8;
            switch (state[p]) {
                case 0:
                    // Width grows 4 per frame from 0 to 32, which takes eight frames. Each width
                    // step is paired with an extra 64 leftward X step, and state 2 reverses both.
                    if (HitWidth[p]<32) {
                        posX[p]-=64;
                        HitWidth[p]+=4;
                    } else {
                        AnimFrame[p]=0;
                        Timer[p]=10;
                        // State 1 lasts 128 frames, with Param as the countdown.
                        state[p]=1;
                        Param[p]=128;
                    }
                    break;
                case 1:
                    if (Param[p]>0) {
                        Param[p]--;
                        // On even frames AnimFrame toggles between 0 and 32, and halfway through,
                        // when Param reaches 64, the grower aims once.
                        if ((frameCounter2&1)==0) {
                            if (AnimFrame[p]<32) {
                                AnimFrame[p]+=32;
                            } else {
                                AnimFrame[p]=0;
                            }
                        }
                        if (Param[p]==64) {
                            AimAtTarget(0,p);
                        }
                    } else {
                        AnimFrame[p]=64;
                        Timer[p]=-1;
                        state[p]=2;
                    }
                    break;
                case 2:
                    // The grower shrinks 4 per frame and moves X right 64 to undo the growth; at
                    // width 4 or less its X is set to 99999. From width 32 this takes seven shrink
                    // frames plus one more.
                    if (HitWidth[p]>4) {
                        posX[p]+=64;
                        HitWidth[p]-=4;
                    } else {
                        posX[p]=99999;
                    }
                    break;
            }
        }

        /// <summary>
        /// The column's frame depends on which side of X 5120 it starts: 288 below it, 0 at or
        /// above it. It starts at Y 5120, and UpdateColumn raises it 32 per frame with no limit.
        /// </summary>
        void SpawnColumn(int p) {
            int frame;
            if (SpawnArgs[0]<5120) {
                frame=288;
            } else {
                frame=0;
            }
            posX[p]=SpawnArgs[0];
            posY[p]=5120;
            spriteKind[p]=34;
            HitWidth[p]=96;
            AnimFrame[p]=frame;
            Timer[p]=99999;
            scoreValue[p]=0;
            TemplateId[p]=10496;
        }

        void UpdateColumn(int p) {
            posY[p]-=32;
        }

        /// <summary>
        /// The fireball starts at Y 5120 and X SpawnArgs[0], with state counting the slow-down
        /// steps taken in UpdateFireball.
        /// </summary>
        void SpawnFireball(int p) {
            posX[p]=SpawnArgs[0];
            posY[p]=5120;
            spriteKind[p]=16;
            HitWidth[p]=32;
            AnimFrame[p]=128;
            Timer[p]=20;
            scoreValue[p]=100;
            state[p]=0;
            TemplateId[p]=12288;
            activeSlot=p;
        }

        void UpdateFireball(int p) {
            int speed;
            int frame;
            // state>>2 picks a band of four states: 0-3 move 80 per frame with base frame 128, 4-7
            // move 64 with 64, 8-11 move 48 with 0, and 12 and above move 32 with 448.
            switch (state[p]>>2) {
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
            // A frameCounter2&3 of 0 or 1 adds 32 to the frame, giving a two-on, two-off
            // animation.
            if ((frameCounter2&3)<=1) {
                frame+=32;
            }
            posY[p]-=speed;
            AnimFrame[p]=frame;
            // state only advances while Y is below 2560, by one per frame, and stops at 15. Once
            // past that line the fireball changes speed band at states 4, 8 and 12, and it aims
            // exactly once, on the frame state becomes 15.
            if (posY[p]<2560) {
                if (state[p]<15) {
                    state[p]++;
                    if (state[p]==15) {
                        AimAtTarget(0,p);
                    }
                }
            }
        }

        /// <summary>
        /// The cloud enters at X 10240 with Param as its leftward speed, starting at 0.
        /// </summary>
        void SpawnCloud(int p) {
            posX[p]=10240;
            posY[p]=SpawnArgs[0];
            spriteKind[p]=18;
            HitWidth[p]=40;
            AnimFrame[p]=0;
            Timer[p]=99999;
            scoreValue[p]=100;
            state[p]=0;
            Param[p]=0;
            TemplateId[p]=12544;
            activeSlot=p;
        }

        void UpdateCloud(int p) {
            // States run 0 to 3 and then loop back to 0: speed up, brake, shoot while backing
            // right, and wind down.
            switch (state[p]) {
                case 0:
                    posX[p]-=Param[p];
                    // Speed rises 16 per frame to 192, which takes 12 frames. At full speed the
                    // cloud starts braking only while X is still at or past 3840; below that it
                    // keeps moving left at 192 with no further state change.
                    if (Param[p]<192) {
                        Param[p]+=16;
                    } else {
                        if (posX[p]>=3840) {
                            state[p]=1;
                        }
                    }
                    break;
                case 1:
                    posX[p]-=Param[p];
                    // Braking lowers the speed 16 per frame to 0. The cloud then sets Timer 10 and
                    // starts a 24-frame state 2.
                    if (Param[p]>0) {
                        Param[p]-=16;
                    } else {
                        Timer[p]=10;
                        state[p]=2;
                        Param[p]=24;
                    }
                    break;
                case 2:
                    posX[p]+=16;
                    // On each even Param value AnimFrame steps 0, 40, 80, 120, then alternates 160
                    // and 120, and each time it lands on 120 the cloud aims. From Param 22 down to
                    // 0 that is 12 steps and five aims.
                    if (Param[p]>0) {
                        Param[p]--;
                        if ((Param[p]&1)==0) {
                            if (AnimFrame[p]<160) {
                                AnimFrame[p]+=40;
                            } else {
                                AnimFrame[p]=120;
                            }
                            if (AnimFrame[p]==120) {
                                AimAtTarget(0,p);
                            }
                        }
                    } else {
                        state[p]=3;
                        Param[p]=8;
                    }
                    break;
                case 3:
                    posX[p]+=16;
                    // Four steps on even Param values bring AnimFrame from 160 back to 0 in 40s.
                    // Timer then returns to 99999 and state 0 restarts from speed 0.
                    if (Param[p]>0) {
                        Param[p]--;
                        if ((Param[p]&1)==0) {
                            if (AnimFrame[p]>0) {
                                AnimFrame[p]-=40;
                            }
                        }
                    } else {
                        Timer[p]=99999;
                        state[p]=0;
                        Param[p]=0;
                    }
                    break;
            }
        }

        /// <summary>
        /// The mirror starts at X 10240 and Y 0; UpdateMirror slides it toward SpawnArgs[3] and
        /// sets mirrorWidth from it.
        /// </summary>
        void SpawnMirror(int p) {
            posX[p]=10240;
            posY[p]=0;
            spriteKind[p]=36;
            HitWidth[p]=64;
            AnimFrame[p]=0;
            Timer[p]=99999;
            scoreValue[p]=100;
            TemplateId[p]=12800;
            activeSlot=p;
        }

        void UpdateMirror(int p) {
            // X eases 32 per frame toward SpawnArgs[3]. It settles only if the gap is a multiple
            // of 32; otherwise it alternates around the target.
            if (posX[p]<SpawnArgs[3]) {
                posX[p]+=32;
            } else if (posX[p]>SpawnArgs[3]) {
                posX[p]-=32;
            }
            // Mirror X sets the mirrored strip width. For example, X 9600 gives 640 - 600 - 4 = 36, and it is clamped at
            // 0.
            mirrorWidth=WindowWidth-posX[p]/16-4;
            if (mirrorWidth<0) {
                mirrorWidth=0;
            }
            // A hit from slots 3 to 7 pays out and clears the mirror. This repeats on every frame that
            // TargetIndex stays in range.
            if (TargetIndex[p]>=3 && TargetIndex[p]<=7) {
                PlaySoundEffect(22,22);
                AddScore(scoreValue[p]);
                mirrorWidth=0;
                activeSlot=p;
            }
        }

        /// <summary>
        /// The item starts hidden, with spriteKind -1, and stores its owner: state takes
        /// activeSlot, and Param takes that owner's TemplateId at this moment. UpdateMirrorItem
        /// later compares TemplateId[owner] with Param to tell whether the owner slot still holds
        /// the same kind of sprite, so activeSlot must name the owner when this runs.
        /// </summary>
        void SpawnMirrorItem(int p) {
            posX[p]=0;
            posY[p]=0;
            spriteKind[p]=-1;
            HitWidth[p]=0;
            AnimFrame[p]=0;
            Timer[p]=-1;
            scoreValue[p]=0;
            state[p]=activeSlot;
            Param[p]=TemplateId[activeSlot];
            TemplateId[p]=12801;
        }

        void UpdateMirrorItem(int p) {
            int owner=state[p];
            // The item appears once the owner sets activeSlot to itself again while the owner is
            // unchanged, as UpdateMirror does on a hit. Resetting activeSlot to -1 uses up that
            // signal, so one signal shows the item once.
            if (activeSlot==owner && TemplateId[owner]==Param[p] && spriteKind[p]==-1) {
                posX[p]=posX[owner];
                posY[p]=2560;
                spriteKind[p]=6;
                HitWidth[p]=48;
                AnimFrame[p]=96;
                Timer[p]=0;
                activeSlot=-1;
            }
            if (spriteKind[p]!=-1) {
                // Timer 0 means the item is live. Without a hit it moves left 320 per frame and
                // hides after passing -768.
                if (Timer[p]==0) {
                    if (TargetIndex[p]==-1) {
                        posX[p]-=320;
                        if (posX[p]<0-768) {
                            spriteKind[p]=-1;
                        }
                    } else {
                        posY[p]-=128;
                        spriteKind[p]=10;
                        HitWidth[p]=24;
                        AnimFrame[p]=0;
                        Timer[p]=-1;
                        if (posX[p]<0-384) {
                            posX[p]=0-384;
                        }
                    }
                } else {
                    spriteKind[p]=-1;
                }
            } else {
                // This runs only while the item is hidden and the owner slot now holds a different
                // TemplateId from the one stored at spawn.
                if (TemplateId[owner]!=Param[p]) {
                    posX[p]=99999;
                    spriteKind[p]=6;
                }
            }
        }

        /// <summary>
        /// The hub enters from X 10240 at Y 2304. Param is its X speed, starting at -352, and
        /// ExtraA is the orbit radius read by UpdateOrbiter, starting at 0. SpawnArgs[0] is set to
        /// this slot so that orbiters spawned after it take the hub as their owner.
        /// </summary>
        void SpawnOrbitHub(int p) {
            posX[p]=10240;
            posY[p]=2304;
            spriteKind[p]=13;
            HitWidth[p]=40;
            AnimFrame[p]=0;
            Timer[p]=99999;
            scoreValue[p]=500;
            state[p]=0;
            Param[p]=0-352;
            ExtraA[p]=0;
            TemplateId[p]=13056;
            SpawnArgs[0]=p;
            activeSlot=p;
        }

        void UpdateOrbitHub(int p) {
            switch (state[p]) {
                case 0:
                    // Speed rises 16 per frame from -352 until it reaches 32 or more, which takes
                    // 24 frames, so the hub moves left, slows and turns.
                    posX[p]+=Param[p];
                    if (Param[p]<32) {
                        Param[p]+=16;
                    } else {
                        state[p]=1;
                    }
                    break;
                case 1:
                    // The hub moves right 32 per frame, capped at X 7040, while the radius widens
                    // 2 per frame to 60 over 30 frames. Then Timer becomes 50 and the vertical
                    // speed is set to +32 or -32 by the parity of score.
                    posX[p]+=32;
                    if (posX[p]>7040) {
                        posX[p]=7040;
                    }
                    if (ExtraA[p]<60) {
                        ExtraA[p]+=2;
                    } else {
                        Timer[p]=50;
                        state[p]=2;
                        if ((score&1)==0) {
                            Param[p]=0-32;
                        } else {
                            Param[p]=32;
                        }
                    }
                    break;
                case 2:
                    // The hub drifts left 2 per frame to a floor of 1216 and bounces Y between
                    // 1280 and 3328, flipping the speed's sign past each bound. Every 16 frames it
                    // sets activeSlot and a shot delta of -160,0.
                    posX[p]-=2;
                    posY[p]+=Param[p];
                    if (posX[p]<1216) {
                        posX[p]=1216;
                    }
                    if (posY[p]<1280) {
                        Param[p]=32;
                    } else if (posY[p]>3328) {
                        Param[p]=0-32;
                    }
                    if ((frameCounter2&15)==0) {
                        activeSlot=p;
                        ShotDeltaX=-160;
                        ShotDeltaY=0;
                    }
                    break;
            }
            // AnimFrame alternates between 0 and 40 on even frames, in every state.
            if ((frameCounter2&1)==0) {
                if (AnimFrame[p]<40) {
                    AnimFrame[p]+=40;
                } else {
                    AnimFrame[p]=0;
                }
            }
        }

        /// <summary>
        /// The owner slot comes from SpawnArgs[0], which SpawnOrbitHub sets, and the start angle in
        /// degrees comes from SpawnArgs[1]. ExtraA is a fall speed used only once the owner is
        /// gone.
        /// </summary>
        void SpawnOrbiter(int p) {
            posX[p]=0;
            posY[p]=0;
            spriteKind[p]=15;
            HitWidth[p]=32;
            AnimFrame[p]=0;
            Timer[p]=100;
            scoreValue[p]=100;
            state[p]=SpawnArgs[0];
            Param[p]=SpawnArgs[1];
            ExtraA[p]=0-128;
            TemplateId[p]=13057;
        }

        void UpdateOrbiter(int p) {
            int owner=state[p];
            int angle;
            int radius;
            int centerX;
            int centerY;
            int orbitX;
            int orbitY;
            // While the owner slot still holds TemplateId 13056, the id SpawnOrbitHub assigns, the
            // orbiter sits on a circle around the hub: the centre is 64 right of the hub's X and
            // the radius is ExtraA[owner]*16. For angle 90 and radius 60 the offset is (0, 960).
            // The angle grows 10 degrees per frame and wraps at 360, so one lap takes 36 frames.
            if (TemplateId[owner]==13056) {
                angle=Param[p];
                radius=ExtraA[owner];
                centerX=posX[owner]+64;
                centerY=posY[owner];
                orbitX=(int)(Math.Cos(angle*Math.PI/180d)*radius*16d);
                orbitY=(int)(Math.Sin(angle*Math.PI/180d)*radius*16d);
                orbitX+=centerX;
                orbitY+=centerY;
                if (orbitX>10240) {
                    orbitX=10240;
                }
                posX[p]=orbitX;
                posY[p]=orbitY;
                Param[p]+=10;
                if (Param[p]>=360) {
                    Param[p]-=360;
                }
            } else {
                // Once the hub slot holds anything else, the orbiter falls: its speed starts at
                // -128 and gains 16 per frame.
                posY[p]+=ExtraA[p];
                ExtraA[p]+=16;
            }
            // AnimFrame cycles from 0 to 160 in steps of 32, six frames per loop.
            if (AnimFrame[p]<160) {
                AnimFrame[p]+=32;
            } else {
                AnimFrame[p]=0;
            }
        }

        void SpawnLaserWall(int p) {
            posX[p]=10240;
            posY[p]=0;
            spriteKind[p]=37;
            HitWidth[p]=64;
            AnimFrame[p]=0;
            Timer[p]=-1;
            scoreValue[p]=0;
            TemplateId[p]=13312;
        }

        /// <summary>
        /// Each frame the wall moves left 32 and resets to Y 0 and width 64 before checking slot
        /// 14. If ImageIndex[14] is not -1, the gap (AnchorX[14]-X)/16 trims the wall: AnchorX 9000
        /// and X 8600 give a width of 25, and a gap of 0 or less moves the wall to Y 5120. Because
        /// of integer division, a raw gap of 1 to 15 also counts as 0.
        /// </summary>
        void UpdateLaserWall(int p) {
            posX[p]-=32;
            posY[p]=0;
            HitWidth[p]=64;
            if (ImageIndex[14]!=-1) {
                int distance;
                distance=(AnchorX[14]-posX[p])/16;
                if (distance<=0) {
                    posY[p]=5120;
                } else if (distance<=64) {
                    HitWidth[p]=distance;
                }
            }
        }

        /// <summary>
        /// The star enters at X 10240 with Timer 20, and state keeps its vertical speed from
        /// SpawnArgs[1].
        /// </summary>
        void SpawnWrapStar(int p) {
            posX[p]=10240;
            posY[p]=SpawnArgs[0];
            spriteKind[p]=14;
            HitWidth[p]=32;
            AnimFrame[p]=0;
            Timer[p]=20;
            scoreValue[p]=100;
            state[p]=SpawnArgs[1];
            TemplateId[p]=13313;
            activeSlot=p;
        }

        /// <summary>
        /// The star moves left 32 per frame and vertically by state. Y wraps from below -512 to
        /// 5120 and from above 5120 to -512, so it leaves one edge and re-enters at the other.
        /// </summary>
        void UpdateWrapStar(int p) {
            posX[p]-=32;
            posY[p]+=state[p];
            if (posY[p]<0-512) {
                posY[p]=5120;
            } else if (posY[p]>5120) {
                posY[p]=0-512;
            }
            if (AnimFrame[p]<224) {
                AnimFrame[p]+=32;
            } else {
                AnimFrame[p]=0;
            }
            // The star aims once every 16 frames, and only while X is still at or right of 6400.
            if ((frameCounter2&15)==0) {
                if (posX[p]>=6400) {
                    AimAtTarget(0,p);
                }
            }
        }

        /// <summary>
        /// The sentry enters at X 10240 with Timer 80 and 500 points; it does not set state.
        /// </summary>
        void SpawnSentry(int p) {
            posX[p]=10240;
            posY[p]=SpawnArgs[0];
            spriteKind[p]=33;
            HitWidth[p]=32;
            AnimFrame[p]=0;
            Timer[p]=80;
            scoreValue[p]=500;
            TemplateId[p]=13568;
            activeSlot=p;
        }

        void UpdateSentry(int p) {
            int phase;
            // X eases 16 per frame toward SpawnArgs[3], and the sentry can fire only when X equals
            // it exactly.
            if (posX[p]<SpawnArgs[3]) {
                posX[p]+=16;
            } else if (posX[p]>SpawnArgs[3]) {
                posX[p]-=16;
            } else {
                // Sentries above Y 2304 fire when frameCounter2&127 is 0 and the rest when it is
                // 63, so upper and lower sentries fire about half of a 128-frame cycle apart. Each
                // shot pushes X right 64, which the easing undoes in four frames. With laserStage
                // 2 the sentry aims at the target; otherwise it sets activeSlot and a straight
                // shot delta of -128,0.
                if (posY[p]<2304) {
                    phase=0;
                } else {
                    phase=63;
                }
                if ((frameCounter2&127)==phase) {
                    PlaySoundEffect(20,20);
                    posX[p]+=64;
                    if (laserStage==2) {
                        AimAtTarget(0,p);
                    } else {
                        activeSlot=p;
                        ShotDeltaX=-128;
                        ShotDeltaY=0;
                    }
                }
            }
        }

        /// <summary>
        /// Each call uses SpawnArgs as running cursors for a group: state takes the owner slot from
        /// SpawnArgs[0], Y comes from SpawnArgs[1], and the delay Param comes from SpawnArgs[2].
        /// Afterwards Y steps up by 768 until it reaches 4096 and then drops by 4096, and the delay
        /// grows by 6. Starting from Y 1024 the sequence is 1024, 1792, 2560, 3328, 4096, 0, 768,
        /// and delays started at 0 go 0, 6, 12.
        /// </summary>
        void SpawnPlatform(int p) {
            posX[p]=10240;
            posY[p]=SpawnArgs[1];
            spriteKind[p]=19;
            HitWidth[p]=32;
            AnimFrame[p]=0;
            Timer[p]=-1;
            scoreValue[p]=100;
            state[p]=SpawnArgs[0];
            Param[p]=SpawnArgs[2];
            ExtraA[p]=0;
            ExtraB[p]=0;
            TemplateId[p]=13824;
            if (SpawnArgs[1]<4096) {
                SpawnArgs[1]+=768;
            } else {
                SpawnArgs[1]-=4096;
            }
            SpawnArgs[2]+=6;
        }

        void UpdateLiftPlatform(int p) {
            int owner=state[p];
            // Timer -1 marks a platform that is still waiting to launch.
            if (Timer[p]==-1) {
                if (Param[p]>0) {
                    // The delay counts down only while laserStage is 2. The aim is taken once and then stored as this
                    // sprite's own velocity.
                    if (laserStage==2) {
                        Param[p]--;
                    }
                } else {
                    // On launch Timer becomes 50, so this branch never runs again for the slot.
                    AimAtTarget(0,p);
                    Timer[p]=50;
                    ExtraA[p]=ShotDeltaX;
                    ExtraB[p]=ShotDeltaY;
                    activeSlot=-1;
                }
                // A waiting platform whose owner slot no longer holds TemplateId 13824 has its X
                // set to 99999.
                if (TemplateId[owner]!=13824) {
                    posX[p]=99999;
                }
            } else {
                // Once launched, the platform flies with the stored delta while X is past 7808,
                // then drifts left 16 per frame.
                if (posX[p]>7808) {
                    posX[p]+=ExtraA[p];
                    posY[p]+=ExtraB[p];
                } else {
                    posX[p]-=16;
                }
            }
            // On even frames AnimFrame is set to RandomRange(0,1) times 32.
            if ((frameCounter2&1)==0) {
                AnimFrame[p]=RandomRange(0,1)*32;
            }
        }

        /// <summary>
        /// The hopper starts at X SpawnArgs[0] on Y 5120, with ExtraA as its X speed and ExtraB as
        /// its take-off speed. Param 0 makes it jump on its first update.
        /// </summary>
        void SpawnHopper(int p) {
            posX[p]=SpawnArgs[0];
            posY[p]=5120;
            spriteKind[p]=12;
            HitWidth[p]=32;
            AnimFrame[p]=0;
            Timer[p]=10;
            scoreValue[p]=100;
            state[p]=0;
            Param[p]=0;
            ExtraA[p]=SpawnArgs[1];
            ExtraB[p]=SpawnArgs[2];
            TemplateId[p]=14080;
            activeSlot=p;
        }

        void UpdateHopper(int p) {
            int frame=0;
            switch (state[p]) {
                case 0:
                    posX[p]+=ExtraA[p];
                    // State 0 walks while Param counts down, and at 0 the hopper takes off with
                    // vertical speed ExtraB.
                    if (Param[p]>0) {
                        Param[p]--;
                    } else {
                        state[p]=1;
                        Param[p]=ExtraB[p];
                    }
                    break;
                case 1:
                    posX[p]+=ExtraA[p];
                    // Gravity adds 8 per frame to the vertical speed, so a take-off speed of -128
                    // stops rising after 16 frames. Frame 64 is used while rising, 128 once the
                    // speed passes 64, and 0 otherwise.
                    posY[p]+=Param[p];
                    Param[p]+=8;
                    if (posY[p]<5120) {
                        if (Param[p]<0) {
                            frame=64;
                        } else if (Param[p]>64) {
                            frame=128;
                        }
                        // In the air, the hopper aims on every eighth frame if X is at or past
                        // 3840.
                        if ((frameCounter2&7)==0) {
                            if (posX[p]>=3840) {
                                AimAtTarget(0,p);
                            }
                        }
                    } else {
                        // On landing Y is clamped to 5120, and Param 7 gives eight frames of
                        // walking before the next jump.
                        posY[p]=5120;
                        state[p]=0;
                        Param[p]=7;
                    }
                    break;
            }
            // Two of every four frames add 32 to whichever frame was chosen, in both states.
            if ((frameCounter2&3)<=1) {
                frame+=32;
            }
            AnimFrame[p]=frame;
        }

        /// <summary>
        /// The beam sits at X 7936, with Y from SpawnArgs[1] and a wind-up delay in Param from
        /// SpawnArgs[2]. ExtraA -1 means no pattern has been picked yet, and ExtraB 63 is the first
        /// mask. SpawnArgs[0] gets this slot so that panel cells spawned next follow it.
        /// </summary>
        void SpawnSweepBeam(int p) {
            posX[p]=7936;
            posY[p]=SpawnArgs[1];
            spriteKind[p]=38;
            HitWidth[p]=80;
            AnimFrame[p]=0;
            Timer[p]=99999;
            scoreValue[p]=100;
            state[p]=0;
            Param[p]=SpawnArgs[2];
            ExtraA[p]=0-1;
            ExtraB[p]=63;
            TemplateId[p]=14336;
            SpawnArgs[0]=p;
        }

        void UpdateSweepBeam(int p) {
            Color beamColor;
            int shade;
            int beamX;
            int beamY;
            int pattern;
            // Y eases 32 per frame toward 1536 in every state.
            if (posY[p]<1536) {
                posY[p]+=32;
            } else if (posY[p]>1536) {
                posY[p]-=32;
            }
            // Shifts bind before & and & binds before ^, so this is ((frameCounter2<<3)&255)^255,
            // and frame 5 gives 40^255 = 215. The green part falls by 8 each frame from 255 to 7
            // and repeats every 32 frames.
            shade=frameCounter2<<3&255^255;
            beamColor=Color.FromArgb(0,shade,255);
            switch (state[p]) {
                case 0:
                    // State 0 draws a 96-pixel vertical line at pixel column posX/16-1, starting
                    // at Y/16+16, until the delay ends. It then stores that column in Param for
                    // state 1.
                    beamX=posX[p]/16-1;
                    beamY=posY[p]/16+16;
                    using (var pen=new Pen(beamColor)) Canvas.DrawLine(pen,beamX,beamY,beamX,beamY+95);
                    if (Param[p]>0) {
                        Param[p]--;
                    } else {
                        PlaySoundEffect(23,22);
                        state[p]=1;
                        Param[p]=beamX;
                    }
                    break;
                case 1:
                    // State 1 sweeps a full-height line left 3 pixels per frame and pauses on
                    // frames when the beam is hit. Left of column 96 the line uses red 255 with
                    // the same shade. When Param reaches 0 or less, the beam moves to state 2.
                    if (Param[p]>0) {
                        if (TargetIndex[p]==-1) {
                            Param[p]-=3;
                        }
                        beamX=Param[p];
                        if (beamX<96) {
                            beamColor=Color.FromArgb(255,shade,0);
                        }
                        using (var pen=new Pen(beamColor)) Canvas.DrawLine(pen,beamX,0,beamX,319);
                    } else {
                        PlaySoundEffect(20,20);
                        Timer[p]=-1;
                        state[p]=2;
                        Param[p]=128;
                    }
                    break;
                case 2:
                    // State 2 moves the beam right, with speed starting at 128 and falling by 16
                    // to 32, where it stays.
                    posX[p]+=Param[p];
                    if (Param[p]>32) {
                        Param[p]-=16;
                    }
                    break;
            }
            // Hits and pattern changes apply only in states 0 and 1.
            if (state[p]<=1) {
                // A hit from slots 3 to 11 pays scoreValue on each frame it lasts and moves the
                // pattern index. The first hit sets the index to frameCounter2%11+1, a value from
                // 1 to 11; later hits add 1 on even frames and 2 on odd ones, wrapping at 12, so
                // 11 plus 2 gives 1.
                if (TargetIndex[p]>=3 && TargetIndex[p]<=11) {
                    PlaySoundEffect(22,22);
                    AddScore(scoreValue[p]);
                    if (ExtraA[p]==-1) {
                        ExtraA[p]=frameCounter2%11+1;
                    } else {
                        ExtraA[p]+=(frameCounter2&1)+1;
                        if (ExtraA[p]>=12) {
                            ExtraA[p]-=12;
                        }
                    }
                }
                // PhaseCode 10 forces index 3 on every frame it holds, overriding any hit change.
                if (PhaseCode==10) {
                    ExtraA[p]=3;
                }
                // The index maps to a six-bit mask stored in ExtraB, and each panel cell tests one
                // bit of it. Index -1, before any hit, falls to the default 63, which has all six
                // bits set.
                switch (ExtraA[p]) {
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
                ExtraB[p]=pattern;
            }
        }

        /// <summary>
        /// The panel cell takes its leader from SpawnArgs[0] and its position index from
        /// SpawnArgs[1], which is then incremented so consecutive cells get 0, 1, 2 and so on.
        /// ExtraA 63 is the mask it last saw, and ExtraB is its flash counter.
        /// </summary>
        void SpawnPanelCell(int p) {
            posX[p]=0;
            posY[p]=0;
            spriteKind[p]=39;
            HitWidth[p]=32;
            AnimFrame[p]=0;
            Timer[p]=99999;
            scoreValue[p]=0;
            state[p]=SpawnArgs[0];
            Param[p]=SpawnArgs[1];
            ExtraA[p]=63;
            ExtraB[p]=0;
            TemplateId[p]=14337;
            SpawnArgs[1]++;
        }

        void UpdateFollower(int p) {
            int leader=state[p];
            int offsetX, offsetY, mask;
            // The leader counts only while its slot holds the sweep beam id 14336 and is in state
            // 0 or 1; otherwise the cell just moves left 96 per frame.
            if (!(TemplateId[leader]==14336 && state[leader]<2)) {
                leader=0-1;
            }
            if (leader==0-1) {
                posX[p]-=96;
            } else {
                // A new mask from the leader is copied and starts a four-frame flash, shown as
                // AnimFrame 32.
                if (ExtraA[p]!=ExtraB[leader]) {
                    ExtraA[p]=ExtraB[leader];
                    ExtraB[p]=4;
                }
                // Index 0 to 5 picks a spot in a two-column, three-row grid measured from the
                // leader, with columns at 0 and 512 and rows at 256, 768 and 1280, and picks bit
                // 1<<index of the mask. Any other index gets no offset and mask 0, so it always
                // ends at Y 5120.
                switch (Param[p]) {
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
                // Y is clamped to -512..5120, and a cell whose bit is clear in the mask goes to
                // 5120. With mask 63, all six cells take their grid spots.
                if (offsetY<0-512) {
                    offsetY=0-512;
                } else if (offsetY>5120) {
                    offsetY=5120;
                }
                if ((ExtraA[p]&mask)==0) {
                    offsetY=5120;
                }
                posX[p]=offsetX;
                posY[p]=offsetY;
            }
            if (ExtraB[p]>0) {
                ExtraB[p]--;
                AnimFrame[p]=32;
            } else {
                AnimFrame[p]=0;
            }
        }

        /// <summary>
        /// The pole enters at X 10240 with Y from SpawnArgs[1] and slides to the X in SpawnArgs[2].
        /// ExtraA is its base frame, 0 above Y 2304 and 64 otherwise, which UpdateBlink copies into
        /// AnimFrame. SpawnArgs[0] gets this slot for the pole beam spawned next.
        /// </summary>
        void SpawnPole(int p) {
            int frame;
            if (SpawnArgs[1]<2304) {
                frame=0;
            } else {
                frame=64;
            }
            posX[p]=10240;
            posY[p]=SpawnArgs[1];
            spriteKind[p]=40;
            HitWidth[p]=32;
            AnimFrame[p]=0;
            Timer[p]=99999;
            scoreValue[p]=0;
            state[p]=0;
            Param[p]=SpawnArgs[2];
            ExtraA[p]=frame;
            TemplateId[p]=14592;
            SpawnArgs[0]=p;
        }

        /// <summary>
        /// blinkMask sets how often 32 is added to the base frame: mask 3 adds it on one frame in
        /// four, mask 1 on every other frame, and mask 0 on every frame.
        /// </summary>
        void UpdateBlink(int p) {
            int blinkMask=3;
            switch (state[p]) {
                case 0:
                    // The pole slides left 64 per frame until X is at or left of Param, then steps
                    // back 64 and starts waiting.
                    if (posX[p]>Param[p]) {
                        posX[p]-=64;
                    } else {
                        posX[p]+=64;
                        state[p]=1;
                        Param[p]=24;
                    }
                    break;
                // After arrival the timing is 25 frames of fast blink, then sound 21, 17 frames
                // steady, and 17 frames of fast blink. Then comes a 128 jump left and state 4,
                // which slides left 64 per frame for good.
                case 1:
                    blinkMask=1;
                    if (Param[p]>0) {
                        Param[p]-=1;
                    } else {
                        PlaySoundEffect(21,21);
                        state[p]=2;
                        Param[p]=16;
                    }
                    break;
                case 2:
                    blinkMask=0;
                    if (Param[p]>0) {
                        Param[p]-=1;
                    } else {
                        state[p]=3;
                        Param[p]=16;
                    }
                    break;
                case 3:
                    blinkMask=1;
                    if (Param[p]>0) {
                        Param[p]-=1;
                    } else {
                        posX[p]-=128;
                        state[p]=4;
                    }
                    break;
                case 4:
                    posX[p]-=64;
                    break;
            }
            AnimFrame[p]=ExtraA[p];
            if ((frameCounter2&blinkMask)==0) {
                AnimFrame[p]+=32;
            }
        }

        /// <summary>
        /// The beam takes its owner pole from SpawnArgs[0], and UpdatePoleBeam positions it from
        /// that pole each frame.
        /// </summary>
        void SpawnPoleBeam(int p) {
            posX[p]=0;
            posY[p]=0;
            spriteKind[p]=41;
            HitWidth[p]=16;
            AnimFrame[p]=0;
            Timer[p]=-1;
            scoreValue[p]=0;
            state[p]=SpawnArgs[0];
            TemplateId[p]=14593;
        }

        void UpdatePoleBeam(int p) {
            int owner=state[p];
            int offsetY;
            int timerValue;
            // The offset and Timer depend on which half the pole is in and on its state. Only pole
            // state 2 gives Timer 99999, with offset 448 above Y 2304 and -4544 otherwise; every
            // other pole state gives Timer -1.
            if (posY[owner]<2304) {
                switch (state[owner]) {
                    case 1:
                        offsetY=0-3888;
                        timerValue=0-1;
                        break;
                    case 2:
                        offsetY=448;
                        timerValue=99999;
                        break;
                    default:
                        offsetY=0-4608;
                        timerValue=0-1;
                        break;
                }
            } else {
                switch (state[owner]) {
                    case 1:
                        offsetY=0-208;
                        timerValue=0-1;
                        break;
                    case 2:
                        offsetY=0-4544;
                        timerValue=99999;
                        break;
                    default:
                        offsetY=512;
                        timerValue=0-1;
                        break;
                }
            }
            // X is 128 right of the pole, capped at 10240, and AnimFrame alternates between 0 and
            // 16 on even frames.
            posX[p]=posX[owner]+128;
            posY[p]=posY[owner]+offsetY;
            Timer[p]=timerValue;
            if (posX[p]>10240) {
                posX[p]=10240;
            }
            if ((frameCounter2&1)==0) {
                if (AnimFrame[p]<16) {
                    AnimFrame[p]+=16;
                } else {
                    AnimFrame[p]=0;
                }
            }
        }

        /// <summary>
        /// The swayer enters from X -512 at Y SpawnArgs[0]. Param and ExtraA both hold
        /// SpawnArgs[1]-1, which sets the length of each rightward leg.
        /// </summary>
        void SpawnSwayer(int p) {
            posX[p]=0-512;
            posY[p]=SpawnArgs[0];
            spriteKind[p]=14;
            HitWidth[p]=32;
            AnimFrame[p]=0;
            Timer[p]=10;
            scoreValue[p]=100;
            state[p]=0;
            Param[p]=SpawnArgs[1]-1;
            ExtraA[p]=SpawnArgs[1]-1;
            TemplateId[p]=16384;
            activeSlot=p;
        }

        void UpdateSway(int p) {
            switch (state[p]) {
                case 0:
                    posX[p]+=80;
                    // The swayer moves right 80 per frame, and after Param counts down it starts a
                    // vertical sweep: down if above Y 2304, up otherwise.
                    if (Param[p]>0) {
                        Param[p]--;
                    } else {
                        if (posY[p]<2304) {
                            state[p]=1;
                        } else {
                            state[p]=2;
                        }
                    }
                    // While in state 0 at or right of X 3840, it calls AimAtTarget on every frame.
                    if (posX[p]>=3840) {
                        AimAtTarget(0,p);
                    }
                    break;
                case 1:
                    posY[p]+=80;
                    // Sweeps stop at 4352 or 256, and that clamped end decides the next direction,
                    // so the swayer zigzags. Each sweep resets Param from ExtraA for the next leg.
                    if (posY[p]>=4352) {
                        posY[p]=4352;
                        state[p]=0;
                        Param[p]=ExtraA[p];
                    }
                    break;
                case 2:
                    posY[p]-=80;
                    if (posY[p]<=256) {
                        posY[p]=256;
                        state[p]=0;
                        Param[p]=ExtraA[p];
                    }
                    break;
            }
            // AnimFrame cycles from 0 to 224 in steps of 32, eight frames per loop.
            if (AnimFrame[p]<224) {
                AnimFrame[p]+=32;
            } else {
                AnimFrame[p]=0;
            }
        }

        /// <summary>
        /// The star starts at X 10240 with Y from SpawnArgs[0], Timer 99999 and state 0, and
        /// records its slot in activeSlot. It is filled like SpawnCloud but with TemplateId 16640.
        /// </summary>
        void SpawnWakingStar(int p) {
            posX[p]=10240;
            posY[p]=SpawnArgs[0];
            spriteKind[p]=18;
            HitWidth[p]=40;
            AnimFrame[p]=0;
            Timer[p]=99999;
            scoreValue[p]=100;
            state[p]=0;
            TemplateId[p]=16640;
            activeSlot=p;
        }
    }
}
