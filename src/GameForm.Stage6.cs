using System;
using System.Drawing;
using System.Windows.Forms;
namespace Arcade{public partial class GameForm:Form{
/// <summary>
/// While state is 0 the sprite fades on even frames. Once hit it counts down every 8 frames, aiming
/// only while x is at least 15*256.
/// </summary>
private void UpdateWakingStar(int slot){posX[slot]-=32;var skip=state[slot]!=0;if(!skip){Health[slot]=99999;skip=(frameCounter&1)!=0;if(!skip){skip=AnimFrame[slot]<=0;if(!skip){AnimFrame[slot]-=40;}}skip=HitBy[slot]==-1;if(!skip){PlaySoundEffect(18,18);state[slot]=5;}}else{skip=Health[slot]!=99999;if(!skip){Health[slot]=10;}skip=(frameCounter&1)!=0;if(!skip){skip=AnimFrame[slot]>=160;if(!skip){AnimFrame[slot]+=40;}else{AnimFrame[slot]=120;}}skip=(frameCounter&7)!=0;if(!skip){state[slot]--;skip=posX[slot]<15*0x100;if(!skip){AimAtTarget(0,slot);}}}}
/// <summary>
/// Shots spawned above y=2560 use frame 0; lower ones use frame 32.
/// </summary>
private void SpawnJaw(int slot){int frame;var skip=SpawnArgs[1]>=0&&!(SpawnArgs[1]>10*0x100);if(!skip){PlaySoundEffect(0x13,0x13);}skip=SpawnArgs[1]>=10*0x100;if(!skip){frame=0;}else{frame=32;}posX[slot]=SpawnArgs[0];posY[slot]=SpawnArgs[1];spriteKind[slot]=42;HitWidth[slot]=32;AnimFrame[slot]=frame;Health[slot]=99999;scoreValue[slot]=0;state[slot]=0;TemplateId[slot]=0x4200;}
/// <summary>
/// This is a pixel-space overlap test against both player anchors within a 32-pixel window.
/// </summary>
private void UpdateJaw(int slot){posX[slot]+=SpawnArgs[3];int anchor,x,hits;var skip=true;switch(state[slot]){case 0:skip=AnimFrame[slot]!=0;if(!skip){posY[slot]+=0x100;skip=posY[slot]<=0;if(!skip){posY[slot]=0;}}else{posY[slot]-=0x100;skip=posY[slot]>=10*0x100;if(!skip){posY[slot]=10*0x100;}}hits=0;x=posX[slot]/16;anchor=AnchorX[0x1]/16;skip=(anchor+32<=x)||!(anchor<x+32);if(!skip){hits++;}anchor=AnchorX[0x2]/16;skip=(anchor+32<=x)||!(anchor<x+32);if(!skip){hits++;}skip=hits<=0;if(!skip){skip=shipPhase!=0x2;if(!skip){PlaySoundEffect(0x13,0x13);state[slot]=0x1;}else{skip=(frameCounter&3)!=0;if(!skip){PlaySoundEffect(0x12,0x13);skip=AnimFrame[slot]!=0;if(!skip){posY[slot]-=16;}else{posY[slot]+=16;}}}}break;case 1:skip=AnimFrame[slot]!=0;if(!skip){posY[slot]-=0x100;skip=posY[slot]>=-1*0x40*16;if(!skip){posY[slot]=-1*16*0x40;}}else{posY[slot]+=0x100;skip=posY[slot]<=14*0x100;if(!skip){posY[slot]=14*0x100;}}break;}}
private void SpawnLinearEnemy(int slot){int startY;if(SpawnArgs[2]<0){startY=20*0x100;}else{startY=-8*0x40;}posX[slot]=SpawnArgs[0];posY[slot]=startY;spriteKind[slot]=17;HitWidth[slot]=32;AnimFrame[slot]=0;Health[slot]=10;scoreValue[slot]=100;state[slot]=SpawnArgs[1];Param[slot]=SpawnArgs[2];TemplateId[slot]=0x4300;activeSlot=slot;}
/// <summary>
/// Horizontal speed ramps up by 4 per frame until 256. The enemy starts firing once speed reaches
/// 48.
/// </summary>
private void UpdateLinearEnemy(int slot){posX[slot]+=state[slot];posY[slot]+=Param[slot];int frame;var skip=state[slot]>=16*0x10;if(!skip){state[slot]+=0x4;}skip=state[slot]<0;if(!skip){frame=0;}else{skip=posY[slot]>=9*0x100;if(!skip){frame=0x1c*16;}else{frame=0x40;}}skip=(frameCounter&3)>1;if(!skip){frame+=32;}AnimFrame[slot]=frame;skip=state[slot]<48;if(!skip){AimAtTarget(0,slot);}}
/// <summary>
/// slot%4 and slot%7 vary the start and speed per slot, and bit 2 of the slot flips the direction.
/// The spawn delay is half of SpawnArgs[0], which shrinks toward 8.
/// </summary>
private void SpawnWaveEnemy(int slot){int startY;switch(slot%4){case 0:startY=0x120*0x10;break;case 1:startY=0x68*0x10;break;case 2:startY=0;break;case 3:startY=0xb8*0x10;break;default:startY=0;break;}int speedY;switch(slot%7){case 0:speedY=2*0x40;break;case 1:speedY=0xa0;break;case 2:speedY=3*0x40;break;case 3:speedY=0xe0;break;case 4:speedY=0x20;break;case 5:speedY=0x40;break;case 6:speedY=0x60;break;default:speedY=0;break;}var skip=(slot&4)!=0;if(!skip){speedY*=-1;}posX[slot]=0x28*0x100;posY[slot]=startY;spriteKind[slot]=15;HitWidth[slot]=32;AnimFrame[slot]=0;Health[slot]=10;scoreValue[slot]=100;state[slot]=-0x80;Param[slot]=speedY;TemplateId[slot]=0x4400;SpawnDelay=SpawnArgs[0]>>1;skip=SpawnArgs[0]<=8;if(!skip){SpawnArgs[0]--;}}
/// <summary>
/// Bounces happen only off the top and left edges and the bottom at 18*256. The animation runs
/// backward while moving left, wrapping 0..160.
/// </summary>
private void UpdateWaveEnemy(int slot){posX[slot]+=state[slot];posY[slot]+=Param[slot];int step;var skip=state[slot]>=0;if(!skip){skip=posX[slot]>=0;if(!skip){state[slot]*=-1;}step=-32;}else{step=32;}skip=Param[slot]>=0;if(!skip){skip=posY[slot]>=0;if(!skip){Param[slot]*=-1;}}else{skip=posY[slot]<=18*0x100;if(!skip){Param[slot]*=-1;}}skip=(frameCounter&1)!=0;if(!skip){AnimFrame[slot]+=step;skip=AnimFrame[slot]>=0;if(!skip){AnimFrame[slot]=5*32;}else{skip=AnimFrame[slot]<=5*32;if(!skip){AnimFrame[slot]=0;}}}}
private void SpawnSpiralGun(int slot){posX[slot]=0;posY[slot]=0;spriteKind[slot]=29;HitWidth[slot]=208;AnimFrame[slot]=0;Health[slot]=-1;scoreValue[slot]=10000;state[slot]=640;Param[slot]=-2048;ExtraA[slot]=0;ExtraB[slot]=0;TemplateId[slot]=0x4500;activeSlot=slot;}
/// <summary>
/// The angle advances 71 degrees each frame, wrapping at 360. Speed cycles through 2 to 9, scaled
/// by 16. For example, 71 degrees at speed 2 gives ShotDeltaX=(int)(cos 71° * 32)=10.
/// </summary>
private void UpdateSpiralGun(int slot){int angle,speed;var skip=state[slot]<=0;if(!skip){state[slot]--;skip=state[slot]<=48;if(!skip){posX[slot]=Param[slot]+3584;posY[slot]=Param[slot]+(frameCounter&3)*16;skip=Param[slot]>=0x600;if(!skip){Param[slot]+=16;}else{ExtraA[slot]+=71;skip=ExtraA[slot]<0x168;if(!skip){ExtraA[slot]-=0x168;}ExtraB[slot]++;ExtraB[slot]&=7;angle=ExtraA[slot];speed=ExtraB[slot]+2;activeSlot=slot;ShotDeltaX=(int)(Math.Cos(angle*Math.PI/180.0)*speed*(16.0));ShotDeltaY=(int)(Math.Sin(angle*Math.PI/180.0)*speed*(16.0));}}else{skip=state[slot]!=48;if(!skip){Health[slot]=10;}else{skip=state[slot]!=0;if(!skip){scoreValue[slot]=100;}}}}else{posX[slot]-=(16);}}
private void SpawnGapWall(int slot){int startY;if(SpawnArgs[0]==0){startY=-8*0x40;}else{startY=0xa*0x100;}posX[slot]=0x28*0x100;posY[slot]=startY;spriteKind[slot]=34;HitWidth[slot]=0x140;AnimFrame[slot]=0;Health[slot]=99999;scoreValue[slot]=0;state[slot]=SpawnArgs[0];Param[slot]=0;ExtraA[slot]=0;TemplateId[slot]=0x4600;SpawnArgs[0]++;}
/// <summary>
/// A nonzero state makes this slot trail the slot before it. The follower copies the leader's x and
/// mirrors its y 512 below via Abs.
/// </summary>
private void UpdateGapWall(int slot){int leader;var skip=state[slot]!=0;if(!skip){leader=-1;}else{leader=slot-1;}skip=leader!=-1;if(!skip){switch(Param[slot]){case 0:skip=posX[slot]<=15*8*0x40;if(!skip){posX[slot]-=0x40;}else{Param[slot]=1;}break;case 1:skip=HitBy[slot]==-1;if(!skip){skip=posY[slot]<=0xc*(-0x40);if(!skip){PlaySoundEffect(0x13,0x13);posY[slot]-=(16);}else{PlaySoundEffect(0x14,0x13);posY[slot]=0xc*(-0x40)-0x20;Param[slot]=2;ExtraA[slot]=0x40;}}break;case 2:skip=posY[slot]>=0xc*(-0x40);if(!skip){posY[slot]+=(16);}skip=ExtraA[slot]<=0;if(!skip){ExtraA[slot]--;}else{Param[slot]=3;SpawnDelay=0;}break;case 3:posX[slot]-=(0x10*4);break;}}else{posX[slot]=posX[leader];posY[slot]=Math.Abs(posY[leader])+32*0x40;}}
private void SpawnFinalBoss(int slot){posX[slot]=0x28*0x100;posY[slot]=0;spriteKind[slot]=43;HitWidth[slot]=0x160;AnimFrame[slot]=0;Health[slot]=-1;scoreValue[slot]=10000;state[slot]=0;Param[slot]=0;TemplateId[slot]=0x4700;SpawnArgs[0]=slot;}
/// <summary>
/// This is the boss state machine. States 0-3 are the entrance, 5 is the tug-of-war, 6-7 are the
/// player-losing beam and 8 is the shrinking death.
/// </summary>
private void UpdateFinalBoss(int slot){int shade,offset,jitter;var skip=true;switch(state[slot]){case 0:PlaySoundEffect(0x17,0x17);shipPhase=0x8009;state[slot]=1;break;case 1:skip=posX[slot]<=16*0x100;if(!skip){posX[slot]-=(16);}else{state[slot]=2;Param[slot]=333;}break;case 2:skip=Param[slot]<=0;if(!skip){Param[slot]-=1;}else{PlaySoundEffect(0xe,0xe);state[slot]=3;}break;case 3:skip=posX[slot]>=0x198*0x10;if(!skip){posX[slot]+=(0x10);}else{PlaySoundEffect(0x1,0x1);shipPhase=0x8001;state[slot]=4;}break;case 4:skip=laserStage<3;if(!skip){state[slot]=5;Param[slot]=290;}break;case 5:skip=pressFrames!=0x1;if(!skip){PlaySoundEffect(0x11,0x11);}laserGauge=0x140;posX[slot]=0x198*0x10+(frameCounter&1)*2*0x10;skip=Param[slot]>=0xdc&&!(Param[slot]>360);if(!skip){offset=1;}else{offset=2;}skip=recoilTime<=0;if(!skip){Param[slot]+=offset;skip=Param[slot]<=420;if(!skip){PlaySoundEffect(0xd,7);AddScore(scoreValue[slot]);AnimFrame[slot]=0x160;state[slot]=8;Param[slot]=32;}}else{Param[slot]-=offset;skip=Param[slot]>=160;if(!skip){PlaySoundEffect(0xd,7);laserGauge=1;scoreValue[slot]=100;state[slot]=0x6;Param[slot]=-24;}}break;case 6:posX[slot]=0x198*0x10+(frameCounter&1)*2*0x10;skip=shipPhase!=0x7;if(!skip){state[slot]=7;Param[slot]=0;}break;case 7:Param[slot]-=128;skip=Param[slot]>=-492;if(!skip){Param[slot]=-492;}skip=shipPhase==0x7;if(!skip){state[slot]=0;}break;case 8:laserGauge=0x140;posX[slot]=(0x198+(0x160-HitWidth[slot])+(frameCounter&1)*16)*0x10;skip=Param[slot]<=0;if(!skip){Param[slot]-=1;}else{Param[slot]=32;skip=HitWidth[slot]<=160;if(!skip){HitWidth[slot]-=(4*16);AnimFrame[slot]+=(2*16);}else{posX[slot]=99999;}}break;}skip=state[slot]>3;if(!skip){shade=(frameCounter<<3)&0xff^0xff;offset=posX[slot]/16+72;jitter=RandomRange(14,18);using(var pen=new Pen(Color.FromArgb(0,shade,255))){Canvas.DrawLine(pen,offset,159,AnchorX[1]/16+16,AnchorY[1]/16+jitter);Canvas.DrawLine(pen,offset,160,AnchorX[2]/16+16,AnchorY[2]/16+jitter);}}}
private void SpawnFinalBossPanel(int slot){posX[slot]=0;posY[slot]=0;spriteKind[slot]=44;HitWidth[slot]=32;AnimFrame[slot]=0;Health[slot]=-1;scoreValue[slot]=0;state[slot]=SpawnArgs[0];TemplateId[slot]=0x4701;}
/// <summary>
/// Frame 0 holds for 64 frames, frame 32 for 8 and the rest for 2. The cycle runs 0..352.
/// </summary>
private void UpdateFinalBossPanel(int slot){var owner=state[slot];posX[slot]=posX[owner]+140*0x10;posY[slot]=posY[owner]+0x88*0x10;int mask;var skip=posX[slot]<=0x28*0x100;if(!skip){posX[slot]=0x28*0x100;}switch(AnimFrame[slot]){case 0:mask=63;break;case 32:mask=7;break;default:mask=1;break;}skip=(frameCounter&mask)!=0;if(!skip){skip=AnimFrame[slot]>=11*0x20;if(!skip){AnimFrame[slot]+=32;}else{AnimFrame[slot]=0;}}skip=state[owner]<8;if(!skip){posX[slot]=99999;}}
private void SpawnFinalBossBeam(int slot){posX[slot]=0;posY[slot]=0;spriteKind[slot]=-1;HitWidth[slot]=0;AnimFrame[slot]=0;Health[slot]=99999;scoreValue[slot]=0;state[slot]=SpawnArgs[0];TemplateId[slot]=0x4702;}
/// <summary>
/// Sizes here are in pixels. The width is 492-beamX, so the beam's right end stays fixed at 492
/// while its left end follows the boss meter.
/// </summary>
private void UpdateFinalBossBeam(int slot){var owner=state[slot];spriteKind[slot]=-1;var skip=state[owner]<3||state[owner]>4;if(!skip){posX[slot]=posX[owner]+416;posY[slot]=posY[owner]+2048;spriteKind[slot]=45;HitWidth[slot]=64;AnimFrame[slot]=(frameCounter&1)*64;}skip=state[owner]<5||state[owner]>6;if(!skip){int beamX=Param[owner]+0x18;posX[slot]=(beamX-(frameCounter&1)*4)*16;posY[slot]=0;spriteKind[slot]=46;HitWidth[slot]=492-beamX;AnimFrame[slot]=508-(492-beamX);}skip=state[owner]!=7;if(!skip){posX[slot]=Param[owner]*16;posY[slot]=0;spriteKind[slot]=46;HitWidth[slot]=492;AnimFrame[slot]=16;}skip=state[owner]<8;if(!skip){posX[slot]=99999;spriteKind[slot]=46;}}
private void SpawnFinalBossFront(int slot){posX[slot]=0;posY[slot]=0;spriteKind[slot]=-1;HitWidth[slot]=0x18;AnimFrame[slot]=0;Health[slot]=-1;scoreValue[slot]=0;state[slot]=SpawnArgs[0];TemplateId[slot]=0x4703;}
/// <summary>
/// The wreck fire x is clamped to 480..576 pixels, then scattered ±32 around that.
/// </summary>
private void UpdateFinalBossFront(int slot){var owner=state[slot];spriteKind[slot]=-1;int x,frame;var skip=state[owner]!=5;if(!skip){x=Param[owner];skip=recoilTime<=0;if(!skip){frame=0;}else{frame=RandomRange(1,2)*12;}posX[slot]=(x-(frameCounter&1)*4)*(4*4);posY[slot]=0;spriteKind[slot]=47;AnimFrame[slot]=frame;}skip=state[owner]<8;if(!skip){skip=TemplateId[owner]!=0x4700;if(!skip){x=posX[owner]/16;skip=x>=480;if(!skip){x=480;}else{skip=x<=576;if(!skip){x=576;}}posX[slot]=RandomRange(x-32,x+32)*16;posY[slot]=RandomRange(-32,288)*16;}else{posX[slot]=99999;}spriteKind[slot]=7;HitWidth[slot]=64;AnimFrame[slot]=(frameCounter&1)*64;}}
private void SpawnFinalBossGun(int slot){posX[slot]=0;posY[slot]=0;spriteKind[slot]=-1;HitWidth[slot]=0x18;AnimFrame[slot]=0;Health[slot]=-1;scoreValue[slot]=0;state[slot]=SpawnArgs[0];Param[slot]=165;ExtraA[slot]=-5;TemplateId[slot]=0x4704;activeSlot=slot;}
/// <summary>
/// The spread angle swings between about 120 and 180 degrees in steps of 5. It changes only on
/// corner 0, so all four corners fire with the same angle in each cycle. The lower corners mirror
/// it as 360-angle.
/// </summary>
private void UpdateFinalBossGun(int slot){var owner=state[slot];spriteKind[slot]=-1;int offsetX,offsetY,angle,corner;var skip=state[owner]!=2;if(!skip){corner=frameCounter&3;switch(corner){case 0:offsetX=0x190;offsetY=0x280;break;case 1:offsetX=0x10b0;offsetY=0x280;break;case 2:offsetX=0x190;offsetY=0x1000;break;case 3:offsetX=0x10b0;offsetY=0x1000;break;default:offsetX=0;offsetY=0;break;}posX[slot]=posX[owner]+offsetX;posY[slot]=posY[owner]+offsetY;spriteKind[slot]=10;skip=corner!=0;if(!skip){Param[slot]+=ExtraA[slot];skip=ExtraA[slot]>=0;if(!skip){skip=Param[slot]>120;if(!skip){ExtraA[slot]=5;}}else{skip=Param[slot]<180;if(!skip){ExtraA[slot]=-5;}}}angle=Param[slot];skip=corner<2;if(!skip){angle=360-angle;}activeSlot=slot;ShotDeltaX=(int)(Math.Cos(angle*Math.PI/180.0)*(10.0)*(16.0));ShotDeltaY=(int)(Math.Sin(angle*Math.PI/180.0)*(10.0)*(16.0));}skip=state[owner]<8;if(!skip){posX[slot]=99999;spriteKind[slot]=10;}}
private void SpawnBeacon(int slot){posX[slot]=0;posY[slot]=0;spriteKind[slot]=-1;HitWidth[slot]=320;AnimFrame[slot]=0;Health[slot]=-1;scoreValue[slot]=0;state[slot]=SpawnArgs[0];TemplateId[slot]=0x4705;}
private void UpdateBeacon(int slot){var owner=state[slot];spriteKind[slot]=-1;var skip=state[owner]<5||state[owner]>6;if(!skip){posX[slot]=posX[owner]+512;posY[slot]=posY[owner];spriteKind[slot]=03;}skip=state[owner]<8;if(!skip){posX[slot]=99999;spriteKind[slot]=03;}}
private void SpawnEndingShip(int slot){posX[slot]=-4096;posY[slot]=0;spriteKind[slot]=46;HitWidth[slot]=256;AnimFrame[slot]=256;Health[slot]=-1;scoreValue[slot]=100;state[slot]=0;TemplateId[slot]=0x4800;SpawnArgs[0]=slot;}
/// <summary>
/// state ramps to 512. Debris reads it as its scroll speed.
/// </summary>
private void UpdateEndingShip(int slot){var skip=pressFrames!=0x1;if(!skip){PlaySoundEffect(0x11,0x11);AddScore(scoreValue[slot]);}posX[slot]=SpawnArgs[3]-(frameCounter&1)*(8*(16));skip=posX[slot]>=-4096;if(!skip){posX[slot]=-4096;}skip=state[slot]>=512;if(!skip){state[slot]++;}}
private void SpawnDebris(int slot){posX[slot]=RandomRange(0,40*16)*16;posY[slot]=RandomRange(-16,19*16)*16;spriteKind[slot]=51;HitWidth[slot]=32;AnimFrame[slot]=(slot&3)*32;Health[slot]=-1;scoreValue[slot]=0;state[slot]=SpawnArgs[0];TemplateId[slot]=0x4801;}
/// <summary>
/// Debris is recycled to a random spot after frame 96. It is dropped once its owner is no longer
/// the 0x4800 template.
/// </summary>
private void UpdateDebris(int slot){var owner=state[slot];var skip=TemplateId[owner]!=0x4800;if(!skip){posX[slot]-=state[owner];skip=posX[slot]>=-512;if(!skip){posX[slot]=-512;}skip=(frameCounter&1)!=0;if(!skip){skip=AnimFrame[slot]>=0x60;if(!skip){AnimFrame[slot]+=32;}else{posX[slot]=RandomRange(0,40*16)*16;posY[slot]=RandomRange(-16,19*16)*16;AnimFrame[slot]=0;}}}else{posX[slot]=99999;}}
/// <summary>
/// Speeds are 192, 288, 384 or 480 depending on the low two slot bits.
/// </summary>
private void SpawnStreak(int slot){posX[slot]=-64;posY[slot]=RandomRange(0,316)*16;spriteKind[slot]=48;HitWidth[slot]=4;AnimFrame[slot]=0;Health[slot]=-1;scoreValue[slot]=0;state[slot]=(12+(slot&3)*6)*16;TemplateId[slot]=0x4802;SpawnDelay=2;}
private void UpdateStreak(int slot){posX[slot]+=state[slot];var skip=(frameCounter&1)!=0;if(!skip){skip=AnimFrame[slot]>=28;if(!skip){AnimFrame[slot]+=4;}else{AnimFrame[slot]=0;}}}
private void SpawnTally(int slot){posX[slot]=0x28*0x100;posY[slot]=0x14*256;spriteKind[slot]=0;HitWidth[slot]=1;AnimFrame[slot]=0;Health[slot]=-1;scoreValue[slot]=0;state[slot]=0;Param[slot]=0;ExtraA[slot]=0;ExtraB[slot]=0;TemplateId[slot]=0x4900;}
/// <summary>
/// Bit 0 of inputFlags is consumed as a one-shot press. The press can skip the tally only after the
/// first 100 of its 333 frames.
/// </summary>
private void UpdateTally(int slot){string text;int pressed;var skip=(inputFlags&1)==0;if(!skip){inputFlags&=-2;pressed=1;}else{pressed=0;}switch(state[slot]){case 0:PlaySoundEffect(0x5,0x5);messageCode=0x8;state[slot]=1;Param[slot]=333;ExtraA[slot]=lives;ExtraB[slot]=score%100;AddScore(ExtraA[slot]*10000);AddScore(ExtraB[slot]*1000);break;case 1:skip=Param[slot]>=233;if(!skip){skip=pressed==0;if(!skip){Param[slot]=0;}}skip=Param[slot]<=0;if(!skip){Param[slot]--;text=""+ExtraA[slot];DrawShadowedText(text.PadLeft(2),366,138,Color.White,Color.Navy);text=""+ExtraA[slot]*10000;DrawShadowedText(text.PadLeft(6),416,138,Color.Cyan,Color.Navy);text=""+ExtraB[slot];DrawShadowedText(text.PadLeft(2),366,0xa2,Color.White,Color.Navy);text=""+ExtraB[slot]*1000;DrawShadowedText(text.PadLeft(6),416,0xa2,Color.Cyan,Color.Navy);}else{messageCode=-1;state[slot]=2;Param[slot]=33;}break;case 2:skip=Param[slot]<=0;if(!skip){Param[slot]-=1;}else{shipPhase=0x8008;state[slot]=3;Param[slot]=100;}break;case 3:skip=Param[slot]<=0;if(!skip){Param[slot]-=1;}else{PlaySoundEffect(0x0,0x0);messageCode=0x9;state[slot]=4;Param[slot]=300;}break;case 4:skip=Param[slot]<=0;if(!skip){Param[slot]-=1;}else{skip=pressed==0;if(!skip){posX[slot]=99999;}}break;}}
private void SpawnEnemyBullet(int slot){posX[slot]=0;posY[slot]=0;spriteKind[slot]=-1;HitWidth[slot]=0x10;AnimFrame[slot]=0;Health[slot]=-1;scoreValue[slot]=0;state[slot]=activeSlot;Param[slot]=TemplateId[activeSlot];ExtraA[slot]=0;ExtraB[slot]=0;TemplateId[slot]=0x9800;}
/// <summary>
/// Only the shot requested by this owner's template is taken. ShotDeltaX/Y are copied into ExtraA/B
/// so later aim requests can't bend a shot already in flight. Clearing activeSlot means one request
/// launches one shell.
/// </summary>
private void UpdateEnemyBullet(int slot){var owner=state[slot];var skip=!(activeSlot==owner&&TemplateId[owner]==Param[slot])||!(spriteKind[slot]==-1);if(!skip){posX[slot]=posX[owner]+(HitWidth[owner]/2-8)*(16);posY[slot]=posY[owner]+(sprites[spriteKind[owner]].Height/2-8)*(16);spriteKind[slot]=49;AnimFrame[slot]=RandomRange(0,3)*(16);Health[slot]=0;ExtraA[slot]=ShotDeltaX;ExtraB[slot]=ShotDeltaY;activeSlot=-1;}skip=spriteKind[slot]!=-1;if(!skip){skip=Param[slot]==TemplateId[owner];if(!skip){posX[slot]=99999;spriteKind[slot]=49;}}else{skip=Health[slot]!=0;if(!skip){skip=HitBy[slot]!=-1;if(!skip){posX[slot]+=ExtraA[slot];posY[slot]+=ExtraB[slot];skip=(frameCounter&1)!=0;if(!skip){skip=AnimFrame[slot]>=32+0x10;if(!skip){AnimFrame[slot]+=(0x10);}else{AnimFrame[slot]=0;}}skip=posX[slot]>=-16*0x10&&posX[slot]<=40*16*0x10&&posY[slot]>=-16*0x10&&posY[slot]<=20*16*0x10;if(!skip){spriteKind[slot]=-1;}}else{AnimFrame[slot]=0x40;Health[slot]=-1;}}else{spriteKind[slot]=-1;}}}
private void SpawnEnemyBeam(int slot){posX[slot]=0;posY[slot]=0;spriteKind[slot]=-1;HitWidth[slot]=0;AnimFrame[slot]=0;Health[slot]=-1;scoreValue[slot]=0;state[slot]=activeSlot;Param[slot]=TemplateId[activeSlot];TemplateId[slot]=0x9801;}
/// <summary>
/// The beam starts 24 pixels right of whichever anchor overlaps it vertically. With no overlap it
/// starts off the left edge. Its length is clamped to 24..664 pixels.
/// </summary>
private void UpdateEnemyBeam(int slot){var owner=state[slot];int beamX,beamY,length;var skip=Param[slot]!=TemplateId[owner];if(!skip){beamY=posY[owner]+(sprites[spriteKind[owner]].Height/2-8)*(16);beamX=-(16*24);skip=beamY<AnchorY[0x1]-0x80||!(beamY<AnchorY[0x1]+(16*24));if(!skip){beamX=AnchorX[0x1]+(16*24);}skip=beamY<AnchorY[0x2]-0x80||!(beamY<AnchorY[0x2]+(16*24));if(!skip){beamX=AnchorX[0x2]+(16*24);}skip=beamX>=-(16*24)&&beamX<posX[owner];if(!skip){beamX=-(16*24);}beamX+=(frameCounter&1)*3*16;length=(posX[owner]-beamX)/16+HitWidth[owner]/2;skip=length>=24;if(!skip){length=24;}else{skip=length<=664;if(!skip){length=664;}}posX[slot]=beamX;posY[slot]=beamY;HitWidth[slot]=length;skip=(frameCounter&3)!=0;if(!skip){Health[slot]=0;}else{Health[slot]=-1;}skip=(posY[slot]>=-256&&posY[slot]<=20*16*0x10);if(!skip){spriteKind[slot]=-1;}else{skip=spriteKind[slot]!=-1;if(!skip){PlaySoundEffect(0x15,0x15);spriteKind[slot]=50;}}}else{posX[slot]=99999;spriteKind[slot]=50;}}
/// <summary>
/// The spread is the object size minus one 32-pixel sprite, floored at 0. This keeps the random
/// bursts inside the destroyed object's outline. Objects 160 pixels wide or more get the big sound
/// and the flash.
/// </summary>
private void SpawnExplosion(int slot){int stage,spreadX,spreadY;var skip=HitWidth[slot]>=10*16;if(!skip){PlaySoundEffect(0x11,0x11);stage=0;}else{PlaySoundEffect(0x10,0x10);stage=-4;}spreadX=HitWidth[slot]-32;spreadY=sprites[spriteKind[slot]].Height-32;skip=spreadX>=0;if(!skip){spreadX=0;}skip=spreadY>=0;if(!skip){spreadY=0;}spriteKind[slot]=51;HitWidth[slot]=32;AnimFrame[slot]=0;Health[slot]=-1;scoreValue[slot]=stage;state[slot]=posX[slot];Param[slot]=posY[slot];ExtraA[slot]=spreadX;ExtraB[slot]=spreadY;TemplateId[slot]=0x9900;}
/// <summary>
/// scoreValue counts frames here. Large explosions start at -4, so their first four frames flash
/// the whole screen white. After that, frame=(n&gt;&gt;1)*32, giving 0, 0, 32, 32 and so on up to
/// 96. The explosion ends when the count reaches 7.
/// </summary>
private void UpdateExplosion(int slot){int frame;var skip=scoreValue[slot]>=0;if(!skip){Canvas.FillRectangle(Brushes.White,0,0,40*16,20*16);frame=0x40;}else{frame=(scoreValue[slot]>>1)*32;}posX[slot]=state[slot]+RandomRange(0,ExtraA[slot])*16;posY[slot]=Param[slot]+RandomRange(0,ExtraB[slot])*16;AnimFrame[slot]=frame;state[slot]-=(96);skip=posX[slot]>=-16*32;if(!skip){posX[slot]=-16*32;}else{skip=posX[slot]<=40*16*0x10;if(!skip){posX[slot]=40*16*0x10;}}skip=posY[slot]>=-16*32;if(!skip){posY[slot]=-16*32;}else{skip=posY[slot]<=20*16*0x10;if(!skip){posY[slot]=20*16*0x10;}}skip=scoreValue[slot]>=7;if(!skip){scoreValue[slot]++;}else{posX[slot]=99999;}}
/// <summary>
/// Computes a step toward this slot from the target. The longer axis gets 128 and the shorter one
/// is scaled by the same ratio. For example, dx=100 and dy=50 give 128 and 128*50*100/100/100=64. A
/// zero on the short axis gives 0 there, so nothing is divided by zero.
/// </summary>
private void AimAtTarget(int source,int target){int dx,dy,stepX,stepY;var skip=ImageIndex[source]!=-1&&spriteKind[target]!=-1;if(!skip){}else{dx=AnchorX[source]/16+ImageWidth[source]/2-(posX[target]/16+HitWidth[target]/2);dy=AnchorY[source]/16+sprites[ImageIndex[source]].Height/2-(posY[target]/16+sprites[spriteKind[target]].Height/2);skip=dx>=0;if(!skip){stepX=-1;}else{stepX=1;}skip=dy>=0;if(!skip){stepY=-1;}else{stepY=1;}dx*=stepX;dy*=stepY;skip=dx>=dy;if(!skip){skip=dy==0;if(!skip){stepX*=128*dx*100/dy/100;}else{stepX=0;}stepY*=128;}else{skip=dx==0;if(!skip){stepY*=128*dy*100/dx/100;}else{stepY=0;}stepX*=128;}activeSlot=target;ShotDeltaX=stepX;ShotDeltaY=stepY;}}
}}
