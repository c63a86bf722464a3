/*
 * Spawn and per-frame update routines for one stage's objects. Every object lives in a slot of
 * parallel arrays, and positions are in sixteenths of a pixel, so dividing by 16 gives pixels.
 * Each Spawn method fills a slot and each Update method advances it one frame, using frameCounter2
 * for blinking, shaking and pacing. Setting posX to 99999 puts a slot far past the 10240 bound
 * used elsewhere; below, "retire" means that move. Boss parts and ending debris read their owner's
 * slot from state, which the owner writes to SpawnArgs[0] when it spawns, so owners must spawn
 * before their parts. Shooters hand a shot to a waiting bullet by setting activeSlot and
 * ShotDeltaX/ShotDeltaY; a matching bullet takes it and resets activeSlot to -1.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Arcade
{
    public partial class GameForm : Form
    {
        /// <summary>
        /// Runs two phases. In state 0, Timer is 99999 and AnimFrame falls by 40 every other frame
        /// while positive. A TargetIndex other than -1 starts the active phase at state 5. That
        /// phase lasts about 40 frames, because state drops by one every 8 frames until state 0
        /// returns.
        /// </summary>
        private void UpdateWakingStar(int slot)
        {
            // Moves left 32 units (2 pixels) every frame in both phases.
            posX[slot] -= 32;
            if (state[slot] == 0)
            {
                Timer[slot] = 99999;
                // Even frames only, so the frame steps at half rate.
                if ((frameCounter2 & 1) == 0)
                {
                    if (AnimFrame[slot] > 0)
                    {
                        AnimFrame[slot] -= 40;
                    }
                }
                if (TargetIndex[slot] != -1)
                {
                    PlaySoundEffect(18, 18);
                    state[slot] = 5;
                }
            }
            else
            {
                // Only the state 0 branch writes 99999, so Timer changes to 10 once, on the first
                // frame of each active phase.
                if (Timer[slot] == 99999)
                {
                    Timer[slot] = 10;
                }
                if ((frameCounter2 & 1) == 0)
                {
                    // Climbs by 40 to 160 and then alternates 120 and 160, for example 0, 40, 80,
                    // 120, 160, 120, 160.
                    if (AnimFrame[slot] < 160)
                    {
                        AnimFrame[slot] += 40;
                    }
                    else
                    {
                        AnimFrame[slot] = 120;
                    }
                }
                if ((frameCounter2 & 7) == 0)
                {
                    state[slot]--;
                    // Aims only while at or right of 3840 units (240 pixels). AimAtTarget
                    // publishes a shot for this slot through activeSlot and the shot deltas.
                    if (posX[slot] >= 3840)
                    {
                        AimAtTarget(0, slot);
                    }
                }
            }
        }

        /// <summary>
        /// Places a jaw at SpawnArgs[0] and SpawnArgs[1]. A start y below 2560 gives AnimFrame 0,
        /// which UpdateJaw moves toward y 0. Any other start y gives AnimFrame 32, which moves
        /// toward 2560.
        /// </summary>
        private void SpawnJaw(int slot)
        {
            int frame;
            // The sound plays only when the start y lies outside 0..2560.
            if (SpawnArgs[1] < 0 || SpawnArgs[1] > 2560)
            {
                PlaySoundEffect(19, 19);
            }
            if (SpawnArgs[1] < 2560)
            {
                frame = 0;
            }
            else
            {
                frame = 32;
            }
            posX[slot] = SpawnArgs[0];
            posY[slot] = SpawnArgs[1];
            spriteKind[slot] = 42;
            HitWidth[slot] = 32;
            AnimFrame[slot] = frame;
            Timer[slot] = 99999;
            scoreValue[slot] = 0;
            state[slot] = 0;
            TemplateId[slot] = 0x4200;
        }

        /// <summary>
        /// Every jaw shifts horizontally by SpawnArgs[3] each frame. State 0 closes toward its rest
        /// line and reacts to anchors 1 and 2. State 1 pulls away to a limit and stays there.
        /// </summary>
        private void UpdateJaw(int slot)
        {
            posX[slot] += SpawnArgs[3];
            int anchor, x, hits;
            switch (state[slot])
            {
                case 0:
                    // Moves 256 units a frame toward the rest line, then clamps. A jaw starting at
                    // -1024 reaches 0 after 4 frames.
                    if (AnimFrame[slot] == 0)
                    {
                        posY[slot] += 256;
                        if (posY[slot] > 0)
                        {
                            posY[slot] = 0;
                        }
                    }
                    else
                    {
                        posY[slot] -= 256;
                        if (posY[slot] < 2560)
                        {
                            posY[slot] = 2560;
                        }
                    }
                    hits = 0;
                    // Tests whether 32-pixel spans overlap, in pixels: each must start before the
                    // other ends. With x 100 and anchor 120, 152 > 100 and 120 < 132, so it counts
                    // as a hit.
                    x = posX[slot] / 16;
                    anchor = AnchorX[1] / 16;
                    if (anchor + 32 > x && anchor < x + 32)
                    {
                        hits++;
                    }
                    anchor = AnchorX[2] / 16;
                    if (anchor + 32 > x && anchor < x + 32)
                    {
                        hits++;
                    }
                    if (hits > 0)
                    {
                        // With PhaseCode 2 the jaw switches to state 1 and pulls away. Any other
                        // PhaseCode keeps it in place.
                        if (PhaseCode == 2)
                        {
                            PlaySoundEffect(19, 19);
                            state[slot] = 1;
                        }
                        else
                        {
                            // Every fourth frame shifts the jaw 16 units away from its rest line.
                            // The next frame's 256 step and clamp bring it back, so it shakes.
                            if ((frameCounter2 & 3) == 0)
                            {
                                PlaySoundEffect(18, 19);
                                if (AnimFrame[slot] == 0)
                                {
                                    posY[slot] -= 16;
                                }
                                else
                                {
                                    posY[slot] += 16;
                                }
                            }
                        }
                    }
                    break;
                case 1:
                    // Moves 256 units a frame away from the rest line and holds at -1024 or at
                    // 3584.
                    if (AnimFrame[slot] == 0)
                    {
                        posY[slot] -= 256;
                        if (posY[slot] < -1024)
                        {
                            posY[slot] = -1024;
                        }
                    }
                    else
                    {
                        posY[slot] += 256;
                        if (posY[slot] > 3584)
                        {
                            posY[slot] = 3584;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// SpawnArgs[1] becomes the x velocity (state) and SpawnArgs[2] the y velocity (Param). A
        /// negative y velocity starts at the bottom (5120); any other starts at the top (-512).
        /// Setting activeSlot makes this slot the owner that the next spawned bullet records.
        /// </summary>
        private void SpawnLinearEnemy(int slot)
        {
            int startY;
            if (SpawnArgs[2] < 0)
            {
                startY = 5120;
            }
            else
            {
                startY = -512;
            }
            posX[slot] = SpawnArgs[0];
            posY[slot] = startY;
            spriteKind[slot] = 17;
            HitWidth[slot] = 32;
            AnimFrame[slot] = 0;
            Timer[slot] = 10;
            scoreValue[slot] = 100;
            state[slot] = SpawnArgs[1];
            Param[slot] = SpawnArgs[2];
            TemplateId[slot] = 0x4300;
            activeSlot = slot;
        }

        /// <summary>
        /// state is the x velocity and grows by 4 per frame while below 256. A start of -256
        /// reaches 0 after 64 frames and 48, where aiming begins, after 76.
        /// </summary>
        private void UpdateLinearEnemy(int slot)
        {
            posX[slot] += state[slot];
            posY[slot] += Param[slot];
            int frame;
            if (state[slot] < 256)
            {
                state[slot] += 4;
            }
            // Moving right shows frame 0. Moving left shows 448 above y 2304 and 64 below it.
            if (state[slot] >= 0)
            {
                frame = 0;
            }
            else
            {
                if (posY[slot] < 2304)
                {
                    frame = 448;
                }
                else
                {
                    frame = 64;
                }
            }
            // Adds 32 on two frames of every four, giving a blink.
            if ((frameCounter2 & 3) <= 1)
            {
                frame += 32;
            }
            AnimFrame[slot] = frame;
            // From x velocity 48 on, aims every frame and republishes the shot deltas.
            if (state[slot] >= 48)
            {
                AimAtTarget(0, slot);
            }
        }

        /// <summary>
        /// Start y comes from slot % 4 and vertical speed from slot % 7; the speed is negated when
        /// bit 2 of slot is clear. Slot 9 gives y 1664 and speed -192. Every wave enemy starts at x
        /// 10240, moving left 128 units a frame.
        /// </summary>
        private void SpawnWaveEnemy(int slot)
        {
            int startY;
            switch (slot % 4)
            {
                case 0:
                    startY = 4608;
                    break;
                case 1:
                    startY = 1664;
                    break;
                case 2:
                    startY = 0;
                    break;
                case 3:
                    startY = 2944;
                    break;
                default:
                    startY = 0;
                    break;
            }
            int speedY;
            switch (slot % 7)
            {
                case 0:
                    speedY = 128;
                    break;
                case 1:
                    speedY = 160;
                    break;
                case 2:
                    speedY = 192;
                    break;
                case 3:
                    speedY = 224;
                    break;
                case 4:
                    speedY = 32;
                    break;
                case 5:
                    speedY = 64;
                    break;
                case 6:
                    speedY = 96;
                    break;
                default:
                    speedY = 0;
                    break;
            }
            if ((slot & 4) == 0)
            {
                speedY *= -1;
            }
            posX[slot] = 10240;
            posY[slot] = startY;
            spriteKind[slot] = 15;
            HitWidth[slot] = 32;
            AnimFrame[slot] = 0;
            Timer[slot] = 10;
            scoreValue[slot] = 100;
            state[slot] = -128;
            Param[slot] = speedY;
            TemplateId[slot] = 0x4400;
            // SpawnDelay becomes half of SpawnArgs[0], which drops by one per spawn until it
            // reaches 8, so SpawnDelay bottoms out at 4. For example, 20 gives 10 and leaves 19.
            SpawnDelay = SpawnArgs[0] >> 1;
            if (SpawnArgs[0] > 8)
            {
                SpawnArgs[0]--;
            }
        }

        /// <summary>
        /// Moves by state in x and Param in y. x reverses only when moving left past 0. y reverses
        /// at 0 and at 4608, so the enemy bounces vertically and turns back once from the left
        /// edge.
        /// </summary>
        private void UpdateBouncingEnemy(int slot)
        {
            posX[slot] += state[slot];
            posY[slot] += Param[slot];
            int step;
            if (state[slot] < 0)
            {
                if (posX[slot] < 0)
                {
                    state[slot] *= -1;
                }
                // The step takes the direction from before any reversal this frame, so AnimFrame
                // runs backward while moving left.
                step = -32;
            }
            else
            {
                step = 32;
            }
            if (Param[slot] < 0)
            {
                if (posY[slot] < 0)
                {
                    Param[slot] *= -1;
                }
            }
            else
            {
                if (posY[slot] > 4608)
                {
                    Param[slot] *= -1;
                }
            }
            if ((frameCounter2 & 1) == 0)
            {
                // Cycles 0..160 in steps of 32 and wraps at either end: 160+32 becomes 0, and 0-32
                // becomes 160.
                AnimFrame[slot] += step;
                if (AnimFrame[slot] < 0)
                {
                    AnimFrame[slot] = 160;
                }
                else
                {
                    if (AnimFrame[slot] > 160)
                    {
                        AnimFrame[slot] = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Sets a 208-wide target worth 10000. state is a 640-frame countdown and Param an entry
        /// offset starting at -2048. ExtraA and ExtraB hold the firing angle and the speed index.
        /// </summary>
        private void SpawnSpiralGun(int slot)
        {
            posX[slot] = 0;
            posY[slot] = 0;
            spriteKind[slot] = 29;
            HitWidth[slot] = 208;
            AnimFrame[slot] = 0;
            Timer[slot] = -1;
            scoreValue[slot] = 10000;
            state[slot] = 640;
            Param[slot] = -2048;
            ExtraA[slot] = 0;
            ExtraB[slot] = 0;
            TemplateId[slot] = 0x4500;
            activeSlot = slot;
        }

        /// <summary>
        /// Counts state down every frame. Above 48 it slides in on a diagonal and, once Param
        /// reaches 1536, fires a spiral. At 48 it sets Timer to 10, and at 0 it drops scoreValue to
        /// 100. From then on it slides left 16 units a frame.
        /// </summary>
        private void UpdateSpiralShooter(int slot)
        {
            int angle, speed;
            if (state[slot] > 0)
            {
                state[slot]--;
                if (state[slot] > 48)
                {
                    // x and y share Param, so the entry runs along a diagonal; the y term adds 0
                    // to 48 units of jitter. Param climbs 16 a frame from -2048 to 1536, which
                    // takes 224 frames.
                    posX[slot] = Param[slot] + 3584;
                    posY[slot] = Param[slot] + (frameCounter2 & 3) * 16;
                    if (Param[slot] < 1536)
                    {
                        Param[slot] += 16;
                    }
                    else
                    {
                        // Turning 71 degrees per shot spreads consecutive shots around the circle.
                        // The wrap keeps ExtraA in 0..359.
                        ExtraA[slot] += 71;
                        if (ExtraA[slot] >= 360)
                        {
                            ExtraA[slot] -= 360;
                        }
                        ExtraB[slot]++;
                        // The speed index cycles 0..7, so the speed is 2..9 pixels a frame, and
                        // the delta is that times 16 units.
                        ExtraB[slot] &= 7;
                        angle = ExtraA[slot];
                        speed = ExtraB[slot] + 2;
                        activeSlot = slot;
                        // Example: angle 71 and ExtraB 1 give speed 3, ShotDeltaX (int)(cos 71° ×
                        // 48) = 15 and ShotDeltaY (int)(sin 71° × 48) = 45.
                        ShotDeltaX = (int)(Math.Cos(angle * Math.PI / 180.0) * speed * 16.0);
                        ShotDeltaY = (int)(Math.Sin(angle * Math.PI / 180.0) * speed * 16.0);
                    }
                }
                else
                {
                    // Between 48 and 1 the gun holds still. State 0 is reached on the frame this
                    // branch decrements from 1.
                    if (state[slot] == 48)
                    {
                        Timer[slot] = 10;
                    }
                    else
                    {
                        if (state[slot] == 0)
                        {
                            scoreValue[slot] = 100;
                        }
                    }
                }
            }
            else
            {
                posX[slot] -= 16;
            }
        }

        /// <summary>
        /// SpawnArgs[0] counts walls within a pair. A count of 0 makes a leader at y -512; any
        /// other count makes a follower at 2560. The increment lets the next spawn become the
        /// follower. A follower reads its leader from the previous slot, so it must sit in the slot
        /// right after the leader.
        /// </summary>
        private void SpawnGapWall(int slot)
        {
            int startY;
            if (SpawnArgs[0] == 0)
            {
                startY = -512;
            }
            else
            {
                startY = 2560;
            }
            posX[slot] = 10240;
            posY[slot] = startY;
            spriteKind[slot] = 34;
            HitWidth[slot] = 320;
            AnimFrame[slot] = 0;
            Timer[slot] = 99999;
            scoreValue[slot] = 0;
            state[slot] = SpawnArgs[0];
            Param[slot] = 0;
            ExtraA[slot] = 0;
            TemplateId[slot] = 0x4600;
            SpawnArgs[0]++;
        }

        /// <summary>
        /// A leader (state 0) runs a phase machine in Param. A follower copies the leader's x and
        /// sets y to the leader's absolute y plus 2048. While the leader is above 0, the distance
        /// between them is 2048 minus twice the leader's y: 3072 at -512 and 3648 at -800.
        /// </summary>
        private void UpdateGapWall(int slot)
        {
            int leader;
            if (state[slot] == 0)
            {
                leader = -1;
            }
            else
            {
                leader = slot - 1;
            }
            if (leader == -1)
            {
                switch (Param[slot])
                {
                    // Phase 0 slides in 64 units a frame from 10240 to 7680, which takes 40
                    // frames.
                    case 0:
                        if (posX[slot] > 7680)
                        {
                            posX[slot] -= 64;
                        }
                        else
                        {
                            Param[slot] = 1;
                        }
                        break;
                    case 1:
                        // Phase 1 moves only while TargetIndex is not -1. It rises 16 a frame with
                        // a sound until y reaches -768, then snaps to -800 and starts a 64-frame
                        // hold.
                        if (TargetIndex[slot] != -1)
                        {
                            if (posY[slot] > -768)
                            {
                                PlaySoundEffect(19, 19);
                                posY[slot] -= 16;
                            }
                            else
                            {
                                PlaySoundEffect(20, 19);
                                posY[slot] = -768 - 32;
                                Param[slot] = 2;
                                ExtraA[slot] = 64;
                            }
                        }
                        break;
                    case 2:
                        // Phase 2 drifts back toward -768, which takes 2 frames from -800, while
                        // ExtraA counts down 64 frames. It then zeroes SpawnDelay and enters phase
                        // 3.
                        if (posY[slot] < -768)
                        {
                            posY[slot] += 16;
                        }
                        if (ExtraA[slot] > 0)
                        {
                            ExtraA[slot]--;
                        }
                        else
                        {
                            Param[slot] = 3;
                            SpawnDelay = 0;
                        }
                        break;
                    case 3:
                        // Phase 3 slides left 64 units a frame.
                        posX[slot] -= 64;
                        break;
                }
            }
            else
            {
                posX[slot] = posX[leader];
                // Example: a leader at -512 puts the follower at 2560, which matches the
                // follower's spawn y.
                posY[slot] = Math.Abs(posY[leader]) + 2048;
            }
        }

        /// <summary>
        /// Writes its own slot into SpawnArgs[0]. Parts spawned after it copy that into state as
        /// their owner.
        /// </summary>
        private void SpawnFinalBoss(int slot)
        {
            posX[slot] = 10240;
            posY[slot] = 0;
            spriteKind[slot] = 43;
            HitWidth[slot] = 352;
            AnimFrame[slot] = 0;
            Timer[slot] = -1;
            scoreValue[slot] = 10000;
            state[slot] = 0;
            Param[slot] = 0;
            TemplateId[slot] = 0x4700;
            SpawnArgs[0] = slot;
        }

        /// <summary>
        /// Runs the boss through states 0 to 8. Its parts read state and Param every frame, so
        /// these values steer them too. Param is a frame counter in states 2 and 8 and a pixel x in
        /// states 5 to 7.
        /// </summary>
        private void UpdateFinalBoss(int slot)
        {
            int shade, offset, jitter;
            switch (state[slot])
            {
                case 0:
                    // Entry: sets PhaseCode 0x8009, then slides left 16 units a frame from 10240
                    // to 4096, which takes 384 frames.
                    PlaySoundEffect(23, 23);
                    PhaseCode = 0x8009;
                    state[slot] = 1;
                    break;
                case 1:
                    if (posX[slot] > 4096)
                    {
                        posX[slot] -= 16;
                    }
                    else
                    {
                        state[slot] = 2;
                        Param[slot] = 333;
                    }
                    break;
                case 2:
                    // Holds 333 frames. UpdateSpreadShot fires only while the owner is in state 2.
                    if (Param[slot] > 0)
                    {
                        Param[slot] -= 1;
                    }
                    else
                    {
                        PlaySoundEffect(14, 14);
                        state[slot] = 3;
                    }
                    break;
                case 3:
                    // Moves back right to 6528, 152 frames from 4096. It then sets PhaseCode
                    // 0x8001 and waits in state 4 until laserStage reaches 3.
                    if (posX[slot] < 6528)
                    {
                        posX[slot] += 16;
                    }
                    else
                    {
                        PlaySoundEffect(1, 1);
                        PhaseCode = 0x8001;
                        state[slot] = 4;
                    }
                    break;
                case 4:
                    if (laserStage >= 3)
                    {
                        state[slot] = 5;
                        // 290 is the starting pixel x from which UpdateAttachedPart and
                        // UpdateAttachedGun position their sprites.
                        Param[slot] = 290;
                    }
                    break;
                case 5:
                    if (SfxState == 1)
                    {
                        PlaySoundEffect(17, 17);
                    }
                    laserGauge = 320;
                    // Alternates 6528 and 6560 every frame, giving a shake.
                    posX[slot] = 6528 + (frameCounter2 & 1) * 2 * 16;
                    // Param moves 2 pixels a frame inside 220..360 and 1 pixel outside it.
                    if (Param[slot] < 220 || Param[slot] > 360)
                    {
                        offset = 1;
                    }
                    else
                    {
                        offset = 2;
                    }
                    // While recoilTime is positive, Param rises; past 420 the boss scores, takes
                    // frame 352 and enters state 8. Otherwise Param falls; below 160, laserGauge
                    // drops to 1, scoreValue becomes 100 and the boss enters state 6.
                    if (recoilTime > 0)
                    {
                        Param[slot] += offset;
                        if (Param[slot] > 420)
                        {
                            PlaySoundEffect(13, 7);
                            AddScore(scoreValue[slot]);
                            AnimFrame[slot] = 352;
                            state[slot] = 8;
                            Param[slot] = 32;
                        }
                    }
                    else
                    {
                        Param[slot] -= offset;
                        if (Param[slot] < 160)
                        {
                            PlaySoundEffect(13, 7);
                            laserGauge = 1;
                            scoreValue[slot] = 100;
                            state[slot] = 6;
                            Param[slot] = -24;
                        }
                    }
                    break;
                case 6:
                    // Keeps shaking and waits for PhaseCode 7.
                    posX[slot] = 6528 + (frameCounter2 & 1) * 2 * 16;
                    if (PhaseCode == 7)
                    {
                        state[slot] = 7;
                        Param[slot] = 0;
                    }
                    break;
                case 7:
                    // Moves Param 0, -128, -256, -384 and then clamps at -492. When PhaseCode
                    // leaves 7, the machine restarts at state 0.
                    Param[slot] -= 128;
                    if (Param[slot] < -492)
                    {
                        Param[slot] = -492;
                    }
                    if (PhaseCode != 7)
                    {
                        state[slot] = 0;
                    }
                    break;
                case 8:
                    laserGauge = 320;
                    // The left edge is 408 + (352 - HitWidth) pixels, so the right edge stays at
                    // 760 pixels as HitWidth shrinks. HitWidth 288 gives 472 pixels (7552 units),
                    // plus 16 pixels on odd frames.
                    posX[slot] = (408 + (352 - HitWidth[slot]) + (frameCounter2 & 1) * 16) * 16;
                    // Every 33 frames HitWidth shrinks by 64 and AnimFrame advances by 32, going
                    // 352, 288, 224, 160. At 160 the boss retires.
                    if (Param[slot] > 0)
                    {
                        Param[slot] -= 1;
                    }
                    else
                    {
                        Param[slot] = 32;
                        if (HitWidth[slot] > 160)
                        {
                            HitWidth[slot] -= 64;
                            AnimFrame[slot] += 32;
                        }
                        else
                        {
                            posX[slot] = 99999;
                        }
                    }
                    break;
            }
            // Tests the already updated state. shade is ((frameCounter2 << 3) & 0xff) ^ 0xff,
            // because & binds tighter than ^ in C#. Frame 5 gives 40 and then 215, so shade steps
            // down by 8 and wraps every 32 frames.
            if (state[slot] <= 3)
            {
                shade = (frameCounter2 << 3) & 0xff ^ 0xff;
                offset = posX[slot] / 16 + 72;
                jitter = RandomRange(14, 18);
                // Draws two lines from the boss's pixel x plus 72, at y 159 and 160, to anchors 1
                // and 2. Each end is offset 16 pixels right and by a RandomRange(14, 18) y. The
                // using block disposes the pen.
                using (var pen = new Pen(Color.FromArgb(0, shade, 255)))
                {
                    Canvas.DrawLine(pen, offset, 159, AnchorX[1] / 16 + 16, AnchorY[1] / 16 + jitter);
                    Canvas.DrawLine(pen, offset, 160, AnchorX[2] / 16 + 16, AnchorY[2] / 16 + jitter);
                }
            }
        }

        /// <summary>
        /// Takes the owner slot that SpawnFinalBoss published in SpawnArgs[0].
        /// </summary>
        private void SpawnFinalBossPanel(int slot)
        {
            posX[slot] = 0;
            posY[slot] = 0;
            spriteKind[slot] = 44;
            HitWidth[slot] = 32;
            AnimFrame[slot] = 0;
            Timer[slot] = -1;
            scoreValue[slot] = 0;
            state[slot] = SpawnArgs[0];
            TemplateId[slot] = 0x4701;
        }

        /// <summary>
        /// Follows the owner at an offset of 2240, 2176 units, with x capped at 10240, and retires
        /// once the owner reaches state 8. AnimFrame cycles 0..352 by 32. It stays on frame 0 until
        /// frameCounter2 is a multiple of 64 and on 32 until a multiple of 8; later frames advance
        /// every other frame.
        /// </summary>
        private void UpdateFollowerMotion(int slot)
        {
            var owner = state[slot];
            posX[slot] = posX[owner] + 2240;
            posY[slot] = posY[owner] + 2176;
            int mask;
            if (posX[slot] > 10240)
            {
                posX[slot] = 10240;
            }
            switch (AnimFrame[slot])
            {
                case 0:
                    mask = 63;
                    break;
                case 32:
                    mask = 7;
                    break;
                default:
                    mask = 1;
                    break;
            }
            if ((frameCounter2 & mask) == 0)
            {
                if (AnimFrame[slot] < 352)
                {
                    AnimFrame[slot] += 32;
                }
                else
                {
                    AnimFrame[slot] = 0;
                }
            }
            // Checked after positioning, so retiring overrides the follow within the same frame.
            if (state[owner] >= 8)
            {
                posX[slot] = 99999;
            }
        }

        /// <summary>
        /// Starts hidden (spriteKind -1) with Timer 99999. The owner slot comes from SpawnArgs[0].
        /// </summary>
        private void SpawnFinalBossBeam(int slot)
        {
            posX[slot] = 0;
            posY[slot] = 0;
            spriteKind[slot] = -1;
            HitWidth[slot] = 0;
            AnimFrame[slot] = 0;
            Timer[slot] = 99999;
            scoreValue[slot] = 0;
            state[slot] = SpawnArgs[0];
            TemplateId[slot] = 0x4702;
        }

        /// <summary>
        /// Hides itself each frame, then takes a shape from the owner's state. States 3 and 4 give
        /// a blinking 64-wide sprite below the owner. States 5 and 6 give a span from Param+24 to
        /// 492 pixels, and state 7 a 492-wide span at Param. From state 8 it retires.
        /// </summary>
        private void UpdateAttachedPart(int slot)
        {
            var owner = state[slot];
            spriteKind[slot] = -1;
            if (state[owner] >= 3 && state[owner] <= 4)
            {
                posX[slot] = posX[owner] + 416;
                posY[slot] = posY[owner] + 2048;
                spriteKind[slot] = 45;
                HitWidth[slot] = 64;
                AnimFrame[slot] = (frameCounter2 & 1) * 64;
            }
            if (state[owner] >= 5 && state[owner] <= 6)
            {
                // Example: owner Param 290 gives a start of 314, HitWidth 178 and AnimFrame 508 -
                // 178 = 330, which is beamX + 16. On odd frames x moves back 4 pixels.
                int beamX = Param[owner] + 24;
                posX[slot] = (beamX - (frameCounter2 & 1) * 4) * 16;
                posY[slot] = 0;
                spriteKind[slot] = 46;
                HitWidth[slot] = 492 - beamX;
                AnimFrame[slot] = 508 - (492 - beamX);
            }
            if (state[owner] == 7)
            {
                posX[slot] = Param[owner] * 16;
                posY[slot] = 0;
                spriteKind[slot] = 46;
                HitWidth[slot] = 492;
                AnimFrame[slot] = 16;
            }
            if (state[owner] >= 8)
            {
                posX[slot] = 99999;
                spriteKind[slot] = 46;
            }
        }

        /// <summary>
        /// Starts hidden with HitWidth 24. The owner slot comes from SpawnArgs[0].
        /// </summary>
        private void SpawnFinalBossFront(int slot)
        {
            posX[slot] = 0;
            posY[slot] = 0;
            spriteKind[slot] = -1;
            HitWidth[slot] = 24;
            AnimFrame[slot] = 0;
            Timer[slot] = -1;
            scoreValue[slot] = 0;
            state[slot] = SpawnArgs[0];
            TemplateId[slot] = 0x4703;
        }

        /// <summary>
        /// In owner state 5 it sits at the owner's Param pixel x with a 4-pixel shake. Its frame is
        /// 0 while recoilTime is positive and RandomRange(1, 2) times 12 otherwise. From owner
        /// state 8, while the owner slot still holds template 0x4700, it jumps to random points
        /// within 32 pixels of the owner's pixel x clamped to 480..576. If the slot holds any other
        /// template, it retires.
        /// </summary>
        private void UpdateAttachedGun(int slot)
        {
            var owner = state[slot];
            spriteKind[slot] = -1;
            int x, frame;
            if (state[owner] == 5)
            {
                x = Param[owner];
                if (recoilTime > 0)
                {
                    frame = 0;
                }
                else
                {
                    frame = RandomRange(1, 2) * 12;
                }
                posX[slot] = (x - (frameCounter2 & 1) * 4) * 16;
                posY[slot] = 0;
                spriteKind[slot] = 47;
                AnimFrame[slot] = frame;
            }
            if (state[owner] >= 8)
            {
                if (TemplateId[owner] == 0x4700)
                {
                    x = posX[owner] / 16;
                    // A retired owner at 99999 gives 6249 pixels, which clamps to 576.
                    if (x < 480)
                    {
                        x = 480;
                    }
                    else
                    {
                        if (x > 576)
                        {
                            x = 576;
                        }
                    }
                    posX[slot] = RandomRange(x - 32, x + 32) * 16;
                    posY[slot] = RandomRange(-32, 288) * 16;
                }
                else
                {
                    posX[slot] = 99999;
                }
                spriteKind[slot] = 7;
                HitWidth[slot] = 64;
                AnimFrame[slot] = (frameCounter2 & 1) * 64;
            }
        }

        /// <summary>
        /// Param is the shot angle in degrees, starting at 165, and ExtraA its sweep step of -5.
        /// Setting activeSlot here makes this slot the owner of the next spawned bullet.
        /// </summary>
        private void SpawnFinalBossGun(int slot)
        {
            posX[slot] = 0;
            posY[slot] = 0;
            spriteKind[slot] = -1;
            HitWidth[slot] = 24;
            AnimFrame[slot] = 0;
            Timer[slot] = -1;
            scoreValue[slot] = 0;
            state[slot] = SpawnArgs[0];
            Param[slot] = 165;
            ExtraA[slot] = -5;
            TemplateId[slot] = 0x4704;
            activeSlot = slot;
        }

        /// <summary>
        /// During owner state 2 it jumps each frame to one of four corner offsets from the owner,
        /// chosen by frameCounter2 &amp; 3. From there it publishes a shot at 10 pixels (160 units)
        /// a frame.
        /// </summary>
        private void UpdateSpreadShot(int slot)
        {
            var owner = state[slot];
            spriteKind[slot] = -1;
            int offsetX, offsetY, angle, corner;
            if (state[owner] == 2)
            {
                corner = frameCounter2 & 3;
                switch (corner)
                {
                    case 0:
                        offsetX = 400;
                        offsetY = 640;
                        break;
                    case 1:
                        offsetX = 4272;
                        offsetY = 640;
                        break;
                    case 2:
                        offsetX = 400;
                        offsetY = 4096;
                        break;
                    case 3:
                        offsetX = 4272;
                        offsetY = 4096;
                        break;
                    default:
                        offsetX = 0;
                        offsetY = 0;
                        break;
                }
                posX[slot] = posX[owner] + offsetX;
                posY[slot] = posY[owner] + offsetY;
                spriteKind[slot] = 10;
                // The angle sweeps only on corner-0 frames, once every 4 frames, bouncing between
                // 120 and 180: 165, 160 … 120, 125 … 180, 175.
                if (corner == 0)
                {
                    Param[slot] += ExtraA[slot];
                    if (ExtraA[slot] < 0)
                    {
                        if (Param[slot] <= 120)
                        {
                            ExtraA[slot] = 5;
                        }
                    }
                    else
                    {
                        if (Param[slot] >= 180)
                        {
                            ExtraA[slot] = -5;
                        }
                    }
                }
                angle = Param[slot];
                // Corners 2 and 3 mirror the angle about the x axis, so 150 becomes 210.
                // ShotDeltaX stays the same and ShotDeltaY changes sign.
                if (corner >= 2)
                {
                    angle = 360 - angle;
                }
                activeSlot = slot;
                ShotDeltaX = (int)(Math.Cos(angle * Math.PI / 180.0) * 10.0 * 16.0);
                ShotDeltaY = (int)(Math.Sin(angle * Math.PI / 180.0) * 10.0 * 16.0);
            }
            if (state[owner] >= 8)
            {
                posX[slot] = 99999;
                spriteKind[slot] = 10;
            }
        }

        /// <summary>
        /// Starts hidden with HitWidth 320. The owner slot comes from SpawnArgs[0].
        /// </summary>
        private void SpawnBeacon(int slot)
        {
            posX[slot] = 0;
            posY[slot] = 0;
            spriteKind[slot] = -1;
            HitWidth[slot] = 320;
            AnimFrame[slot] = 0;
            Timer[slot] = -1;
            scoreValue[slot] = 0;
            state[slot] = SpawnArgs[0];
            TemplateId[slot] = 0x4705;
        }

        /// <summary>
        /// Shows sprite 3 at 512 units (32 pixels) right of the owner during owner states 5 and 6.
        /// It is hidden in other states and retires from state 8.
        /// </summary>
        private void UpdateBeacon(int slot)
        {
            var owner = state[slot];
            spriteKind[slot] = -1;
            if (state[owner] >= 5 && state[owner] <= 6)
            {
                posX[slot] = posX[owner] + 512;
                posY[slot] = posY[owner];
                spriteKind[slot] = 3;
            }
            if (state[owner] >= 8)
            {
                posX[slot] = 99999;
                spriteKind[slot] = 3;
            }
        }

        /// <summary>
        /// Starts at -4096 and writes its slot into SpawnArgs[0], so debris spawned after it
        /// records it as owner.
        /// </summary>
        private void SpawnEndingShip(int slot)
        {
            posX[slot] = -4096;
            posY[slot] = 0;
            spriteKind[slot] = 46;
            HitWidth[slot] = 256;
            AnimFrame[slot] = 256;
            Timer[slot] = -1;
            scoreValue[slot] = 100;
            state[slot] = 0;
            TemplateId[slot] = 0x4800;
            SpawnArgs[0] = slot;
        }

        /// <summary>
        /// Adds scoreValue with a sound on every frame that SfxState is 1. x comes from
        /// SpawnArgs[3] with a 128-unit shake and is floored at -4096. state counts up to 512, and
        /// UpdateDebris uses it as leftward speed.
        /// </summary>
        private void UpdateEndingShip(int slot)
        {
            if (SfxState == 1)
            {
                PlaySoundEffect(17, 17);
                AddScore(scoreValue[slot]);
            }
            posX[slot] = SpawnArgs[3] - (frameCounter2 & 1) * 128;
            if (posX[slot] < -4096)
            {
                posX[slot] = -4096;
            }
            if (state[slot] < 512)
            {
                state[slot]++;
            }
        }

        private void SpawnDebris(int slot)
        {
            // Starts at a random point in 0..640 by -16..304 pixels. slot & 3 staggers the
            // starting frame to 0, 32, 64 or 96.
            posX[slot] = RandomRange(0, 640) * 16;
            posY[slot] = RandomRange(-16, 304) * 16;
            spriteKind[slot] = 51;
            HitWidth[slot] = 32;
            AnimFrame[slot] = (slot & 3) * 32;
            Timer[slot] = -1;
            scoreValue[slot] = 0;
            state[slot] = SpawnArgs[0];
            TemplateId[slot] = 0x4801;
        }

        /// <summary>
        /// Moves left by the owner's state, so debris speeds up as that counter climbs to 512, and
        /// x is floored at -512. Every other frame the frame advances; after 96 the debris restarts
        /// at a new random point. It retires once the owner slot no longer holds template 0x4800.
        /// </summary>
        private void UpdateDebris(int slot)
        {
            var owner = state[slot];
            if (TemplateId[owner] == 0x4800)
            {
                posX[slot] -= state[owner];
                if (posX[slot] < -512)
                {
                    posX[slot] = -512;
                }
                if ((frameCounter2 & 1) == 0)
                {
                    if (AnimFrame[slot] < 96)
                    {
                        AnimFrame[slot] += 32;
                    }
                    else
                    {
                        posX[slot] = RandomRange(0, 640) * 16;
                        posY[slot] = RandomRange(-16, 304) * 16;
                        AnimFrame[slot] = 0;
                    }
                }
            }
            else
            {
                posX[slot] = 99999;
            }
        }

        private void SpawnStreak(int slot)
        {
            // Starts at x -64 and a random y. slot & 3 sets the speed to 192, 288, 384 or 480
            // units (12 to 30 pixels) a frame. SpawnDelay is set to 2.
            posX[slot] = -64;
            posY[slot] = RandomRange(0, 316) * 16;
            spriteKind[slot] = 48;
            HitWidth[slot] = 4;
            AnimFrame[slot] = 0;
            Timer[slot] = -1;
            scoreValue[slot] = 0;
            state[slot] = (12 + (slot & 3) * 6) * 16;
            TemplateId[slot] = 0x4802;
            SpawnDelay = 2;
        }

        private void UpdateStreak(int slot)
        {
            // Moves right at its fixed speed and cycles AnimFrame 0..28 in steps of 4 every other
            // frame.
            posX[slot] += state[slot];
            if ((frameCounter2 & 1) == 0)
            {
                if (AnimFrame[slot] < 28)
                {
                    AnimFrame[slot] += 4;
                }
                else
                {
                    AnimFrame[slot] = 0;
                }
            }
        }

        private void SpawnTally(int slot)
        {
            // Parks at 10240, 5120 with sprite 0 and width 1; UpdateTally does the rest.
            posX[slot] = 10240;
            posY[slot] = 5120;
            spriteKind[slot] = 0;
            HitWidth[slot] = 1;
            AnimFrame[slot] = 0;
            Timer[slot] = -1;
            scoreValue[slot] = 0;
            state[slot] = 0;
            Param[slot] = 0;
            ExtraA[slot] = 0;
            ExtraB[slot] = 0;
            TemplateId[slot] = 0x4900;
        }

        /// <summary>
        /// Runs a tally as a state machine on Param countdowns. State 0 awards bonuses and state 1
        /// shows them for up to 333 frames. States 2, 3 and 4 wait 33, 100 and 300 frames; state 4
        /// then waits for a press and retires.
        /// </summary>
        private void UpdateTally(int slot)
        {
            string text;
            int pressed;
            // Reads and clears bit 0 of FrameFlags every frame (&= -2 clears only bit 0). A press
            // is therefore consumed even in states that ignore it.
            if ((FrameFlags & 1) != 0)
            {
                FrameFlags &= -2;
                pressed = 1;
            }
            else
            {
                pressed = 0;
            }
            switch (state[slot])
            {
                case 0:
                    PlaySoundEffect(5, 5);
                    StageCode = 8;
                    state[slot] = 1;
                    Param[slot] = 333;
                    ExtraA[slot] = lives;
                    // score % 100 is read before either AddScore. With 3 lives and score 12345,
                    // ExtraB is 45 and the awards are 30000 and 45000.
                    ExtraB[slot] = score % 100;
                    AddScore(ExtraA[slot] * 10000);
                    AddScore(ExtraB[slot] * 1000);
                    break;
                case 1:
                    // A press can skip the display only after the first 100 of its 333 frames.
                    if (Param[slot] < 233)
                    {
                        if (pressed != 0)
                        {
                            Param[slot] = 0;
                        }
                    }
                    if (Param[slot] > 0)
                    {
                        Param[slot]--;
                        // PadLeft right-aligns the counts in 2 columns and the points in 6.
                        text = "" + ExtraA[slot];
                        DrawShadowedText(text.PadLeft(2), 366, 138, Color.White, Color.Navy);
                        text = "" + ExtraA[slot] * 10000;
                        DrawShadowedText(text.PadLeft(6), 416, 138, Color.Cyan, Color.Navy);
                        text = "" + ExtraB[slot];
                        DrawShadowedText(text.PadLeft(2), 366, 162, Color.White, Color.Navy);
                        text = "" + ExtraB[slot] * 1000;
                        DrawShadowedText(text.PadLeft(6), 416, 162, Color.Cyan, Color.Navy);
                    }
                    else
                    {
                        StageCode = -1;
                        state[slot] = 2;
                        Param[slot] = 33;
                    }
                    break;
                case 2:
                    if (Param[slot] > 0)
                    {
                        Param[slot] -= 1;
                    }
                    else
                    {
                        // Sets PhaseCode 0x8008 about 33 frames after StageCode became -1.
                        PhaseCode = 0x8008;
                        state[slot] = 3;
                        Param[slot] = 100;
                    }
                    break;
                case 3:
                    if (Param[slot] > 0)
                    {
                        Param[slot] -= 1;
                    }
                    else
                    {
                        PlaySoundEffect(0, 0);
                        StageCode = 9;
                        state[slot] = 4;
                        Param[slot] = 300;
                    }
                    break;
                case 4:
                    if (Param[slot] > 0)
                    {
                        Param[slot] -= 1;
                    }
                    else
                    {
                        // Once 300 frames have passed, a press retires the tally.
                        if (pressed != 0)
                        {
                            posX[slot] = 99999;
                        }
                    }
                    break;
            }
        }

        private void SpawnEnemyBullet(int slot)
        {
            // Binds to the slot in activeSlot and records that slot's TemplateId in Param, so
            // activeSlot must hold a valid slot index here. The bullet starts hidden and waits.
            posX[slot] = 0;
            posY[slot] = 0;
            spriteKind[slot] = -1;
            HitWidth[slot] = 16;
            AnimFrame[slot] = 0;
            Timer[slot] = -1;
            scoreValue[slot] = 0;
            state[slot] = activeSlot;
            Param[slot] = TemplateId[activeSlot];
            ExtraA[slot] = 0;
            ExtraB[slot] = 0;
            TemplateId[slot] = 0x9800;
        }

        private void UpdateEnemyBullet(int slot)
        {
            // A hidden bullet launches when its owner is activeSlot and still holds the recorded
            // template. It takes ShotDeltaX/ShotDeltaY as velocity and sets activeSlot to -1 so no
            // other bullet takes the same shot. Once hidden again it can launch on the owner's
            // next shot. If the owner's template changes while it is hidden, it retires.
            var owner = state[slot];
            if (activeSlot == owner && TemplateId[owner] == Param[slot] && spriteKind[slot] == -1)
            {
                // Centres on the owner, then backs off 8 pixels. With HitWidth 32 the x offset is
                // (16 - 8) × 16 = 128 units.
                posX[slot] = posX[owner] + (HitWidth[owner] / 2 - 8) * 16;
                posY[slot] = posY[owner] + (sprites[spriteKind[owner]].Height / 2 - 8) * 16;
                spriteKind[slot] = 49;
                AnimFrame[slot] = RandomRange(0, 3) * 16;
                Timer[slot] = 0;
                ExtraA[slot] = ShotDeltaX;
                ExtraB[slot] = ShotDeltaY;
                activeSlot = -1;
            }
            // A bullet launched this frame is already visible, so it takes its first step in the
            // same frame.
            if (spriteKind[slot] == -1)
            {
                if (Param[slot] != TemplateId[owner])
                {
                    posX[slot] = 99999;
                    spriteKind[slot] = 49;
                }
            }
            else
            {
                if (Timer[slot] == 0)
                {
                    // TargetIndex -1 means it keeps flying. Otherwise it shows frame 64 for one
                    // frame, and Timer -1 hides it on the next.
                    if (TargetIndex[slot] == -1)
                    {
                        posX[slot] += ExtraA[slot];
                        posY[slot] += ExtraB[slot];
                        if ((frameCounter2 & 1) == 0)
                        {
                            // Cycles 0, 16, 32, 48.
                            if (AnimFrame[slot] < 32 + 16)
                            {
                                AnimFrame[slot] += 16;
                            }
                            else
                            {
                                AnimFrame[slot] = 0;
                            }
                        }
                        // Leaving -256..10240 in x or -256..5120 in y hides it, which makes it
                        // ready to launch again.
                        if (posX[slot] < -256 || posX[slot] > 10240 || posY[slot] < -256 || posY[slot] > 5120)
                        {
                            spriteKind[slot] = -1;
                        }
                    }
                    else
                    {
                        AnimFrame[slot] = 64;
                        Timer[slot] = -1;
                    }
                }
                else
                {
                    spriteKind[slot] = -1;
                }
            }
        }

        private void SpawnEnemyBeam(int slot)
        {
            // Binds to activeSlot and its template the same way SpawnEnemyBullet does. HitWidth is
            // recomputed by UpdateEnemyBeam each frame.
            posX[slot] = 0;
            posY[slot] = 0;
            spriteKind[slot] = -1;
            HitWidth[slot] = 0;
            AnimFrame[slot] = 0;
            Timer[slot] = -1;
            scoreValue[slot] = 0;
            state[slot] = activeSlot;
            Param[slot] = TemplateId[activeSlot];
            TemplateId[slot] = 0x9801;
        }

        private void UpdateEnemyBeam(int slot)
        {
            // While the owner keeps its template, a horizontal beam is rebuilt each frame from the
            // owner's centre height, running left. It stops at anchor 1 or 2 when its y lies
            // between 8 pixels above and 24 pixels below that anchor.
            var owner = state[slot];
            int beamX, beamY, length;
            if (Param[slot] == TemplateId[owner])
            {
                beamY = posY[owner] + (sprites[spriteKind[owner]].Height / 2 - 8) * 16;
                beamX = -384;
                if (beamY >= AnchorY[1] - 128 && beamY < AnchorY[1] + 384)
                {
                    beamX = AnchorX[1] + 384;
                }
                // Anchor 2 is tested second, so it wins when both match.
                if (beamY >= AnchorY[2] - 128 && beamY < AnchorY[2] + 384)
                {
                    beamX = AnchorX[2] + 384;
                }
                // A stop point below -384 or at or right of the owner falls back to -384, the
                // full-length beam.
                if (beamX < -384 || beamX >= posX[owner])
                {
                    beamX = -384;
                }
                beamX += (frameCounter2 & 1) * 3 * 16;
                // Length in pixels runs from beamX to the owner's centre, clamped to 24..664. An
                // owner at 6400 with HitWidth 64 and no stop gives (6400 + 384) / 16 + 32 = 456 on
                // an even frame.
                length = (posX[owner] - beamX) / 16 + HitWidth[owner] / 2;
                if (length < 24)
                {
                    length = 24;
                }
                else
                {
                    if (length > 664)
                    {
                        length = 664;
                    }
                }
                posX[slot] = beamX;
                posY[slot] = beamY;
                HitWidth[slot] = length;
                // Timer is 0 on only one frame in four.
                if ((frameCounter2 & 3) == 0)
                {
                    Timer[slot] = 0;
                }
                else
                {
                    Timer[slot] = -1;
                }
                if (posY[slot] < -256 || posY[slot] > 5120)
                {
                    spriteKind[slot] = -1;
                }
                else
                {
                    // The sound plays only when the beam goes from hidden to shown.
                    if (spriteKind[slot] == -1)
                    {
                        PlaySoundEffect(21, 21);
                        spriteKind[slot] = 50;
                    }
                }
            }
            else
            {
                posX[slot] = 99999;
                spriteKind[slot] = 50;
            }
        }

        private void SpawnExplosion(int slot)
        {
            // Turns the slot into an explosion in place, reading the dying object's HitWidth and
            // spriteKind before they are overwritten. spriteKind must still be a valid index into
            // sprites. Objects 160 or more wide start at stage -4, which adds four flash frames.
            int stage, spreadX, spreadY;
            if (HitWidth[slot] < 160)
            {
                PlaySoundEffect(17, 17);
                stage = 0;
            }
            else
            {
                PlaySoundEffect(16, 16);
                stage = -4;
            }
            // The spread is the object's size minus 32 pixels, floored at 0. state and Param then
            // keep the origin, and scoreValue becomes the stage counter.
            spreadX = HitWidth[slot] - 32;
            spreadY = sprites[spriteKind[slot]].Height - 32;
            if (spreadX < 0)
            {
                spreadX = 0;
            }
            if (spreadY < 0)
            {
                spreadY = 0;
            }
            spriteKind[slot] = 51;
            HitWidth[slot] = 32;
            AnimFrame[slot] = 0;
            Timer[slot] = -1;
            scoreValue[slot] = stage;
            state[slot] = posX[slot];
            Param[slot] = posY[slot];
            ExtraA[slot] = spreadX;
            ExtraB[slot] = spreadY;
            TemplateId[slot] = 0x9900;
        }

        /// <summary>
        /// Each frame places the explosion at a random point within the spread, while the origin
        /// drifts left 96 units, then clamps to -512..10240 by -512..5120. Stages 0..7 give frames
        /// 0, 0, 32, 32, 64, 64, 96, 96. Negative stages fill the window white and show frame 64.
        /// At stage 7 it retires, so a small explosion lasts 8 frames and a large one 12.
        /// </summary>
        private void UpdateExplosionFrames(int slot)
        {
            int frame;
            if (scoreValue[slot] < 0)
            {
                Canvas.FillRectangle(Brushes.White, 0, 0, WindowWidth, WindowHeight);
                frame = 64;
            }
            else
            {
                frame = (scoreValue[slot] >> 1) * 32;
            }
            posX[slot] = state[slot] + RandomRange(0, ExtraA[slot]) * 16;
            posY[slot] = Param[slot] + RandomRange(0, ExtraB[slot]) * 16;
            AnimFrame[slot] = frame;
            state[slot] -= 96;
            if (posX[slot] < -512)
            {
                posX[slot] = -512;
            }
            else
            {
                if (posX[slot] > 10240)
                {
                    posX[slot] = 10240;
                }
            }
            if (posY[slot] < -512)
            {
                posY[slot] = -512;
            }
            else
            {
                if (posY[slot] > 5120)
                {
                    posY[slot] = 5120;
                }
            }
            if (scoreValue[slot] < 7)
            {
                scoreValue[slot]++;
            }
            else
            {
                posX[slot] = 99999;
            }
        }

        private void AimAtTarget(int source, int target)
        {
            // Aims from slot target toward entry source of the Anchor, ImageIndex and ImageWidth
            // arrays, comparing centres in pixels. The larger axis gets 128 units, the other that
            // times the axis ratio, and the signs point toward the source. If source has
            // ImageIndex -1 or target has spriteKind -1, nothing is written. Otherwise target
            // becomes activeSlot with the deltas.
            int dx, dy, stepX, stepY;
            if (ImageIndex[source] != -1 && spriteKind[target] != -1)
            {
                dx = AnchorX[source] / 16 + ImageWidth[source] / 2 - (posX[target] / 16 + HitWidth[target] / 2);
                dy = AnchorY[source] / 16 + sprites[ImageIndex[source]].Height / 2 - (posY[target] / 16 + sprites[spriteKind[target]].Height / 2);
                if (dx < 0)
                {
                    stepX = -1;
                }
                else
                {
                    stepX = 1;
                }
                if (dy < 0)
                {
                    stepY = -1;
                }
                else
                {
                    stepY = 1;
                }
                // Example: dx 30, dy 60 takes the first branch, giving stepX 128×30×100/60/100 =
                // 64 and stepY 128. Integer division truncates.
                dx *= stepX;
                dy *= stepY;
                // Equal distances take the else branch, and both zero give (128, 0).
                if (dx < dy)
                {
                    if (dy != 0)
                    {
                        stepX *= 128 * dx * 100 / dy / 100;
                    }
                    else
                    {
                        stepX = 0;
                    }
                    stepY *= 128;
                }
                else
                {
                    if (dx != 0)
                    {
                        stepY *= 128 * dy * 100 / dx / 100;
                    }
                    else
                    {
                        stepY = 0;
                    }
                    stepX *= 128;
                }
                activeSlot = target;
                ShotDeltaX = stepX;
                ShotDeltaY = stepY;
            }
        }
    }
}
