/*
 * Spawns and advances enemy slots: each Spawn method fills one slot of the shared parallel arrays
 * (position in sixteenths of a pixel, sprite kind, hit width, animation frame, Timer, score value,
 * state, Param, ExtraA/ExtraB, TemplateId) from SpawnArgs, and the matching Update method moves
 * that slot once per frame. Several updates read other slots: trail segments look at slot - 1,
 * followers and boss parts keep an owner slot index in state, and drones watch activeSlot.
 * Spawners that put their own slot into SpawnArgs[0] must run before the spawners that read it as
 * an owner. Bits of frameCounter2 pace animation, sounds and the periodic AimAtTarget calls. Many
 * updates end a slot's run by setting posX to 99999 or Timer to -1.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Arcade
{
    public partial class GameForm : Form
    {
        /// <summary>
        /// Moves left by state each frame. Contact with anchors 1 and 2 drains laserGauge, flashes
        /// frames 128/192 and plays a sound every fourth frame.
        /// </summary>
        private void UpdateDrainer(int slot)
        {
            posX[slot] -= state[slot];
            int otherX;
            int otherY;
            int selfX;
            int selfY;
            int hits;
            // (frameCounter2 & 63) > 1 is false only when the low six bits are 0 or 1, so frame 64
            // shows on two frames out of every 64 (for example counters 128 and 129) and frame 0
            // shows otherwise.
            bool cond = (frameCounter2 & 63) > 1;
            if (!cond)
            {
                AnimFrame[slot] = 64;
            }
            else
            {
                AnimFrame[slot] = 0;
            }
            hits = 0;
            // The overlap test works in whole pixels. Each anchor is a 32-pixel box with 2 pixels
            // trimmed from each side, and this slot is a 64-pixel box. cond ends up true only when
            // the boxes do not overlap.
            selfX = posX[slot] / 16;
            selfY = posY[slot] / 16;
            otherX = AnchorX[1] / 16;
            otherY = AnchorY[1] / 16;
            // The expression is the negation of all four overlap conditions taken together.
            // Example: anchor at pixel x 100 and slot at x 120 gives 130 > 120 and 102 < 184, so
            // the two boxes overlap in x.
            cond = !(otherX + 32 - 2 > selfX && otherX + 2 < selfX + 64 && otherY + 32 - 2 > selfY) || !(otherY + 2 < selfY + 64);
            if (!cond)
            {
                hits++;
            }
            // Anchor 2 is tested the same way as anchor 1, so hits ends as 0, 1 or 2.
            otherX = AnchorX[2] / 16;
            otherY = AnchorY[2] / 16;
            cond = !(otherX + 32 - 2 > selfX && otherX + 2 < selfX + 64 && otherY + 32 - 2 > selfY) || !(otherY + 2 < selfY + 64);
            if (!cond)
            {
                hits++;
            }
            // With no contact this frame, laserStage and laserGauge stay as they are and the frame
            // chosen above is kept.
            cond = hits <= 0;
            if (!cond)
            {
                // The first frame that sees laserStage == 1 switches it to 0 and refills
                // laserGauge to 320. The check below then runs in that same frame, so the first
                // drain happens at once.
                cond = !(laserStage == 1);
                if (!cond)
                {
                    laserStage = 0;
                    laserGauge = 320;
                }
                cond = !(laserStage == 0);
                if (!cond)
                {
                    // Each touching anchor takes 2 per frame, so with both anchors touching a full
                    // 320 reaches 0 in 80 frames. The clamp below stops the gauge from going
                    // negative.
                    laserGauge -= hits * 2;
                    cond = laserGauge > 0;
                    if (!cond)
                    {
                        laserGauge = 0;
                    }
                    // While draining, the sprite alternates 128 on even counters and 192 on odd
                    // ones, replacing the 0/64 chosen earlier.
                    cond = !((frameCounter2 & 1) == 0);
                    if (!cond)
                    {
                        AnimFrame[slot] = 128;
                    }
                    else
                    {
                        AnimFrame[slot] = 192;
                    }
                    cond = !((frameCounter2 & 3) == 0);
                    if (!cond)
                    {
                        PlaySoundEffect(22, 22);
                    }
                }
            }
        }

        /// <summary>
        /// The bouncer enters at posX 10240 (640 pixels after dividing by 16) at height
        /// SpawnArgs[0]. SpawnArgs[1] gives both the starting vertical speed and the animation
        /// step. For example, 1 gives state 160 (10 pixels per frame downward) and Param 1, and -1
        /// gives state -160 and Param -1.
        /// </summary>
        private void SpawnBouncer(int slot)
        {
            posX[slot] = 10240;
            posY[slot] = SpawnArgs[0];
            spriteKind[slot] = 15;
            HitWidth[slot] = 32;
            AnimFrame[slot] = 0;
            Timer[slot] = 10;
            scoreValue[slot] = 100;
            // state holds the vertical speed in sixteenths of a pixel per frame, and UpdateBouncer
            // adds it to posY.
            state[slot] = SpawnArgs[1] * 10 * 16;
            Param[slot] = SpawnArgs[1];
            TemplateId[slot] = 4864;
            activeSlot = slot;
        }

        /// <summary>
        /// Each frame the bouncer moves 4 pixels left and changes height by state. The speed is
        /// only adjusted inside the edge bands, so the bouncer swings back and forth between them.
        /// </summary>
        private void UpdateBouncer(int slot)
        {
            posX[slot] -= 64;
            posY[slot] += state[slot];
            // If posY is at or above 896, the speed rises by 16 per frame until it reaches 160. If
            // posY is 3712 or more, it falls by 16 per frame down to -160. Between the two bands
            // the speed does not change. Example: moving up at -160 at posY 800, it takes 20
            // frames to turn back to +160.
            bool cond = posY[slot] > 896;
            if (!cond)
            {
                cond = state[slot] >= 160;
                if (!cond)
                {
                    state[slot] += 16;
                }
            }
            else
            {
                cond = posY[slot] < 3712;
                if (!cond)
                {
                    cond = state[slot] <= -160;
                    if (!cond)
                    {
                        state[slot] -= 16;
                    }
                }
            }
            cond = !((frameCounter2 & 1) == 0);
            if (!cond)
            {
                // Every even frame the frame index steps by Param * 32 and wraps within 0..160. A
                // negative step that goes below 0 jumps to 160, and a step past 160 jumps to 0.
                // Example with Param 1: 160 becomes 192, which becomes 0.
                AnimFrame[slot] += Param[slot] * 32;
                cond = AnimFrame[slot] >= 0;
                if (!cond)
                {
                    AnimFrame[slot] = 160;
                }
                else
                {
                    cond = AnimFrame[slot] <= 160;
                    if (!cond)
                    {
                        AnimFrame[slot] = 0;
                    }
                }
            }
            // Every eighth frame, and only while posX is at least 3840 (240 pixels), the bouncer
            // calls AimAtTarget(0, slot).
            cond = !((frameCounter2 & 7) == 0);
            if (!cond)
            {
                cond = posX[slot] < 3840;
                if (!cond)
                {
                    AimAtTarget(0, slot);
                }
            }
        }

        /// <summary>
        /// SpawnArgs[2] packs a direction code in its low bits and a kind flag in bit 15. The
        /// switch turns the code into a per-frame velocity and a base animation frame that
        /// UpdateStraightFlyer reads back.
        /// </summary>
        private void SpawnStraightFlyer(int slot)
        {
            int deltaX;
            int deltaY;
            int kind;
            int frame;
            // Masking with -32769 clears only bit 15. The codes 0 to 15 then go around the compass
            // in sixteen steps: 0 is straight left, 4 is up (negative y), 8 is right and 12 is
            // down. Any other value falls to the default and gives a flyer with no velocity.
            switch (SpawnArgs[2] & -32769)
            {
                case 0:
                    deltaX = -256;
                    deltaY = 0;
                    frame = 0;
                    break;
                case 1:
                    deltaX = -256;
                    deltaY = -64;
                    frame = 0;
                    break;
                case 2:
                    deltaX = -256;
                    deltaY = -128;
                    frame = 64;
                    break;
                case 3:
                    deltaX = -128;
                    deltaY = -128;
                    frame = 64;
                    break;
                case 4:
                    deltaX = 0;
                    deltaY = -128;
                    frame = 128;
                    break;
                case 5:
                    deltaX = 128;
                    deltaY = -128;
                    frame = 192;
                    break;
                case 6:
                    deltaX = 256;
                    deltaY = -128;
                    frame = 192;
                    break;
                case 7:
                    deltaX = 256;
                    deltaY = -64;
                    frame = 256;
                    break;
                case 8:
                    deltaX = 256;
                    deltaY = 0;
                    frame = 256;
                    break;
                case 9:
                    deltaX = 256;
                    deltaY = 64;
                    frame = 256;
                    break;
                case 10:
                    deltaX = 256;
                    deltaY = 128;
                    frame = 320;
                    break;
                case 11:
                    deltaX = 128;
                    deltaY = 128;
                    frame = 320;
                    break;
                case 12:
                    deltaX = 0;
                    deltaY = 128;
                    frame = 384;
                    break;
                case 13:
                    deltaX = -128;
                    deltaY = 128;
                    frame = 448;
                    break;
                case 14:
                    deltaX = -256;
                    deltaY = 128;
                    frame = 448;
                    break;
                case 15:
                    deltaX = -256;
                    deltaY = 64;
                    frame = 0;
                    break;
                default:
                    deltaX = 0;
                    deltaY = 0;
                    frame = 0;
                    break;
            }
            // Bit 15 picks the sprite kind: clear gives 17, set gives 16. The direction code is
            // not affected by it.
            if ((SpawnArgs[2] & 32768) == 0)
            {
                kind = 17;
            }
            else
            {
                kind = 16;
            }
            posX[slot] = SpawnArgs[0];
            posY[slot] = SpawnArgs[1];
            spriteKind[slot] = kind;
            HitWidth[slot] = 32;
            AnimFrame[slot] = 0;
            Timer[slot] = 10;
            scoreValue[slot] = 100;
            // The velocity goes into state (x) and Param (y), and the base frame goes into ExtraA
            // so the update can restore it every frame.
            state[slot] = deltaX;
            Param[slot] = deltaY;
            ExtraA[slot] = frame;
            TemplateId[slot] = 5120;
            activeSlot = slot;
        }

        private void UpdateStraightFlyer(int slot)
        {
            // Position advances by the stored velocity with no acceleration, so the flyer travels
            // in a straight line.
            posX[slot] += state[slot];
            posY[slot] += Param[slot];
            AnimFrame[slot] = ExtraA[slot];
            // The frame is reset to the base each frame and has 32 added when frameCounter2 & 3 is
            // 0 or 1. This gives a two-frame flicker within each group of four.
            bool cond = (frameCounter2 & 3) > 1;
            if (!cond)
            {
                AnimFrame[slot] += 32;
            }
            // Every fourth frame, and only while posX is at least 6400 (400 pixels), the flyer
            // calls AimAtTarget(0, slot).
            cond = !((frameCounter2 & 3) == 0);
            if (!cond)
            {
                cond = posX[slot] < 6400;
                if (!cond)
                {
                    AimAtTarget(0, slot);
                }
            }
        }

        /// <summary>
        /// The starting height sets both the vertical drift and the base frame. Above 0 the steerer
        /// drifts down 32 per frame, below 4608 it drifts up 32, and in between it does not drift.
        /// Example: SpawnArgs[1] = -320 gives deltaY 32, and since -320 is under 1792 the frame is
        /// 128.
        /// </summary>
        private void SpawnSteerer(int slot)
        {
            int deltaY;
            int frame;
            bool cond = SpawnArgs[1] >= 0;
            if (!cond)
            {
                deltaY = 32;
            }
            else
            {
                cond = SpawnArgs[1] <= 4608;
                if (!cond)
                {
                    deltaY = -32;
                }
                else
                {
                    deltaY = 0;
                }
            }
            // The frame bands are under 1792 for frame 128, over 2816 for frame 64, and frame 0
            // between them. These bands are separate from the drift limits above.
            cond = SpawnArgs[1] >= 1792;
            if (!cond)
            {
                frame = 128;
            }
            else
            {
                cond = SpawnArgs[1] <= 2816;
                if (!cond)
                {
                    frame = 64;
                }
                else
                {
                    frame = 0;
                }
            }
            posX[slot] = SpawnArgs[0];
            posY[slot] = SpawnArgs[1];
            spriteKind[slot] = 12;
            HitWidth[slot] = 32;
            AnimFrame[slot] = 0;
            Timer[slot] = 10;
            scoreValue[slot] = 100;
            // Like the flyer, the steerer keeps its drift in state and its base frame in Param.
            state[slot] = deltaY;
            Param[slot] = frame;
            TemplateId[slot] = 5376;
            activeSlot = slot;
        }

        private void UpdateSteerer(int slot)
        {
            // The steerer moves a fixed 4 pixels left each frame. Vertical motion comes only from
            // the drift chosen at spawn.
            posX[slot] -= 64;
            posY[slot] += state[slot];
            AnimFrame[slot] = Param[slot];
            bool cond = (frameCounter2 & 3) > 1;
            if (!cond)
            {
                AnimFrame[slot] += 32;
            }
            // AimAtTarget is called every sixteenth frame, and only while posX is at least 6400.
            cond = !((frameCounter2 & 15) == 0);
            if (!cond)
            {
                cond = posX[slot] < 6400;
                if (!cond)
                {
                    AimAtTarget(0, slot);
                }
            }
        }

        /// <summary>
        /// Each call takes the next index from SpawnArgs[0]. Consecutive chain links get successive
        /// frames and state values, so the next trail segment can find its parent at slot - 1.
        /// </summary>
        private void SpawnChainLink(int slot)
        {
            posX[slot] = 10240;
            posY[slot] = 0;
            spriteKind[slot] = 23;
            HitWidth[slot] = 32;
            // The link index sets the start frame (index × 32) and is copied into state. Index 0
            // gives state 0, which UpdateChainLink treats as having no parent.
            AnimFrame[slot] = SpawnArgs[0] * 32;
            // Timer 99999 and scoreValue 0 are set together with a starting Param of 90 degrees.
            // At that angle cos is 0 and sin is 1, so the first placement hangs the link straight
            // below its parent.
            Timer[slot] = 99999;
            scoreValue[slot] = 0;
            state[slot] = SpawnArgs[0];
            Param[slot] = 90;
            TemplateId[slot] = 5632;
            SpawnArgs[0]++;
        }

        /// <summary>
        /// Line from a parent chain link (the previous slot, template 5632) out to this segment.
        /// Param is the angle in degrees and the length is 72 pixels. With no parent, or when state
        /// is 0, it just drifts left.
        /// </summary>
        private void UpdateChainLink(int slot)
        {
            int parent;
            int angle;
            int radius;
            int startX;
            int startY;
            int endX;
            int endY;
            bool cond = !(state[slot] == 0);
            if (!cond)
            {
                parent = -1;
            }
            else
            {
                // The previous slot counts as a parent only if its TemplateId is 5632. Any other
                // template there leaves parent at -1 and the link just drifts.
                parent = slot - 1;
                cond = TemplateId[parent] == 5632;
                if (!cond)
                {
                    parent = -1;
                }
            }
            cond = !(parent == -1);
            if (!cond)
            {
                posX[slot] -= 32;
            }
            else
            {
                angle = Param[slot];
                radius = 72;
                startX = posX[parent];
                startY = posY[parent];
                // The 72-pixel radius is multiplied by 16 to match the position units. At 90
                // degrees the offset is (0, 1152), and at 0 degrees it is (1152, 0).
                endX = (int)(Math.Cos(angle * Math.PI / 180.0) * radius * 16.0);
                endY = (int)(Math.Sin(angle * Math.PI / 180.0) * radius * 16.0);
                endX += startX;
                endY += startY;
                // The end point is clamped so the link never sits right of 10240. Its position can
                // therefore fall short of the full 72-pixel radius.
                cond = endX <= 10240;
                if (!cond)
                {
                    endX = 10240;
                }
                posX[slot] = endX;
                posY[slot] = endY;
                // Positions are divided by 16 here because Canvas.DrawLine takes whole pixels.
                startX /= 16;
                startY /= 16;
                endX /= 16;
                endY /= 16;
                // Links with state 1 or 2 shift the drawn line by fixed pixel offsets so it meets
                // the parent sprite. Other state values draw the line unshifted.
                switch (state[slot])
                {
                    case 1:
                        startX += 16;
                        startY += 13;
                        endX += 16;
                        break;
                    case 2:
                        startX += 16;
                        startY += 21;
                        endX += 16;
                        break;
                }
                using (var pen = new Pen(Color.FromArgb(0x70, 0x70, 0x70), 1f))
                    Canvas.DrawLine(pen, startX, startY, endX, endY);
                // Every even frame the angle opens by one degree, up to the cap of 90.
                cond = !((frameCounter2 & 1) == 0);
                if (!cond)
                {
                    Param[slot]++;
                    cond = Param[slot] <= 90;
                    if (!cond)
                    {
                        Param[slot] = 90;
                    }
                }
                // While TargetIndex is not -1 the angle drops by 40 per frame, down to 0. This
                // runs after the +1 above, so the net change on even frames is -39.
                cond = TargetIndex[slot] == -1;
                if (!cond)
                {
                    Param[slot] -= 40;
                    cond = Param[slot] >= 0;
                    if (!cond)
                    {
                        Param[slot] = 0;
                    }
                }
            }
        }

        /// <summary>
        /// The sign of SpawnArgs[1] is the vertical speed's direction and picks the start height. A
        /// negative speed starts at posY 5120 and rises, and any other speed starts at -512 and
        /// falls.
        /// </summary>
        private void SpawnRocket(int slot)
        {
            int startY;
            if (SpawnArgs[1] < 0)
            {
                startY = 5120;
            }
            else
            {
                startY = -512;
            }
            posX[slot] = SpawnArgs[0];
            posY[slot] = startY;
            spriteKind[slot] = 13;
            HitWidth[slot] = 40;
            AnimFrame[slot] = 0;
            Timer[slot] = 10;
            scoreValue[slot] = 100;
            state[slot] = 0;
            // UpdateDiveAttack reads these fields: Param is the vertical speed and ExtraA counts
            // frames of vertical travel. For example, SpawnArgs[2] = 30 gives ExtraA 29, which
            // means 30 frames of vertical movement before the turn.
            Param[slot] = SpawnArgs[1];
            ExtraA[slot] = SpawnArgs[2] - 1;
            TemplateId[slot] = 5888;
            activeSlot = slot;
        }

        /// <summary>
        /// A two-step run. In state 0 the slot travels vertically at Param until ExtraA runs out.
        /// In state 1 it moves horizontally with a speed that starts at +96 and falls by 16 per
        /// frame to -384.
        /// </summary>
        private void UpdateDiveAttack(int slot)
        {
            bool cond;
            switch (state[slot])
            {
                case 0:
                    // posY changes before the counter is checked, so the frame that switches to
                    // state 1 still moves vertically. That makes the total ExtraA + 1 frames.
                    posY[slot] += Param[slot];
                    cond = ExtraA[slot] <= 0;
                    if (!cond)
                    {
                        ExtraA[slot]--;
                        cond = !((frameCounter2 & 7) == 0);
                        if (!cond)
                        {
                            AimAtTarget(0, slot);
                        }
                    }
                    else
                    {
                        state[slot] = 1;
                        // Starting at +96 makes the slot drift right for a few frames, stop, and
                        // then speed up leftward. It reaches -384 (24 pixels per frame) after 30
                        // steps and stays at that speed.
                        Param[slot] = 96;
                    }

                    break;
                case 1:
                    posX[slot] += Param[slot];
                    cond = Param[slot] <= -384;
                    if (!cond)
                    {
                        Param[slot] -= 16;
                    }

                    break;
            }
            // On even frames the frame toggles between 0 and 40.
            cond = !((frameCounter2 & 1) == 0);
            if (!cond)
            {
                cond = AnimFrame[slot] >= 40;
                if (!cond)
                {
                    AnimFrame[slot] += 40;
                }
                else
                {
                    AnimFrame[slot] = 0;
                }
            }
        }

        /// <summary>
        /// The core writes its own slot index into SpawnArgs[0]. A mine spawned afterwards copies
        /// that index into its state and uses it as its leader.
        /// </summary>
        private void SpawnCore(int slot)
        {
            posX[slot] = 10240;
            posY[slot] = SpawnArgs[1];
            spriteKind[slot] = 24;
            HitWidth[slot] = 32;
            AnimFrame[slot] = 0;
            Timer[slot] = 30;
            scoreValue[slot] = 100;
            TemplateId[slot] = 6144;
            SpawnArgs[0] = slot;
        }

        private void UpdateCore(int slot)
        {
            posX[slot] -= 32;
            // The frame is 0 when posY is outside -64..3648. Inside that range it alternates
            // between 32 and 64 every 16 frames.
            bool cond = posY[slot] >= -64 && !(posY[slot] > 3648);
            if (!cond)
            {
                AnimFrame[slot] = 0;
            }
            else
            {
                cond = (frameCounter2 & 31) > 15;
                if (!cond)
                {
                    AnimFrame[slot] = 32;
                }
                else
                {
                    AnimFrame[slot] = 64;
                }
            }
        }

        private void SpawnMine(int slot)
        {
            posX[slot] = 10240;
            posY[slot] = SpawnArgs[1];
            spriteKind[slot] = 25;
            HitWidth[slot] = 96;
            AnimFrame[slot] = 0;
            Timer[slot] = 500;
            scoreValue[slot] = 100;
            // state takes SpawnArgs[0], which SpawnCore has set to the core's slot.
            // UpdateLinkedFollower reads that slot's Timer.
            state[slot] = SpawnArgs[0];
            TemplateId[slot] = 6145;
        }

        private void UpdateLinkedFollower(int slot)
        {
            // While the leader index is valid, the follower moves left 2 pixels per frame. Once
            // the leader's Timer reads -1, state becomes -1, and from then on the other branch
            // runs each frame.
            int leader = state[slot];
            bool cond = leader == -1;
            if (!cond)
            {
                posX[slot] -= 32;
                cond = !(Timer[leader] == -1);
                if (!cond)
                {
                    state[slot] = -1;
                }
            }
            else
            {
                // After the leader is gone, the follower moves left 1 pixel per frame only while
                // TargetIndex is -1.
                cond = !(TargetIndex[slot] == -1);
                if (!cond)
                {
                    posX[slot] -= 16;
                }
                // It steps 8 toward posY 1792 and then jitters around that value. Example: 1788
                // goes to 1796, which goes back to 1788.
                cond = posY[slot] >= 1792;
                if (!cond)
                {
                    posY[slot] += 8;
                }
                else
                {
                    posY[slot] -= 8;
                }
            }
        }

        private void SpawnPatrol(int slot)
        {
            posX[slot] = 10240;
            posY[slot] = SpawnArgs[0];
            spriteKind[slot] = 16;
            HitWidth[slot] = 32;
            AnimFrame[slot] = 0;
            Timer[slot] = 10;
            scoreValue[slot] = 100;
            state[slot] = 0;
            // Param holds the x position where the horizontal approach stops. After that,
            // UpdatePatrol reuses Param as the vertical speed.
            Param[slot] = SpawnArgs[1];
            TemplateId[slot] = 6400;
            activeSlot = slot;
        }

        private void UpdatePatrol(int slot)
        {
            int frame = 0;
            bool cond;
            // In state 0 the patrol slides left until it reaches Param. States 1 to 12 are a pause
            // that counts one state per frame while the frame changes. From state 13 onward the
            // default branch moves it vertically at Param.
            switch (state[slot])
            {
                case 0:
                    posX[slot] -= 128;
                    // When posX reaches Param, the direction is chosen from the height. Above 2304
                    // it goes down at +128, and otherwise up at -128. The state then advances to
                    // 1.
                    cond = posX[slot] > Param[slot];
                    if (!cond)
                    {
                        cond = posY[slot] >= 2304;
                        if (!cond)
                        {
                            Param[slot] = 128;
                        }
                        else
                        {
                            Param[slot] = -128;
                        }
                        state[slot] += 1;
                    }
                    // Every eighth frame while posX is at least 3840, AimAtTarget is called. This
                    // check still runs on the frame that leaves state 0.
                    cond = !((frameCounter2 & 7) == 0);
                    if (!cond)
                    {
                        cond = posX[slot] < 3840;
                        if (!cond)
                        {
                            AimAtTarget(0, slot);
                        }
                    }
                    break;
                case 1:
                case 2:
                case 3:
                case 4:
                    state[slot] += 1;
                    break;
                // In states 5 to 7 and 8 to 12 the sign of Param picks the turning frames: 64 then
                // 128 when going up, and 448 then 384 when going down. The default branch keeps
                // 128 or 384.
                case 5:
                case 6:
                case 7:
                    state[slot]++;
                    cond = Param[slot] >= 0;
                    if (!cond)
                    {
                        frame = 64;
                    }
                    else
                    {
                        frame = 448;
                    }
                    break;
                case 8:
                case 9:
                case 10:
                case 11:
                case 12:
                    state[slot]++;
                    cond = Param[slot] >= 0;
                    if (!cond)
                    {
                        frame = 128;
                    }
                    else
                    {
                        frame = 384;
                    }
                    break;
                default:
                    posY[slot] += Param[slot];
                    cond = Param[slot] >= 0;
                    if (!cond)
                    {
                        frame = 128;
                    }
                    else
                    {
                        frame = 384;
                    }
                    break;
            }
            // A 32-frame offset is added when frameCounter2 & 3 is 0 or 1. Because frame starts at
            // 0 on every call, it is rebuilt from scratch each frame.
            cond = (frameCounter2 & 3) > 1;
            if (!cond)
            {
                frame += 32;
            }
            AnimFrame[slot] = frame;
        }

        private void SpawnSweeper(int slot)
        {
            posX[slot] = SpawnArgs[0];
            posY[slot] = SpawnArgs[1];
            spriteKind[slot] = 12;
            HitWidth[slot] = 32;
            AnimFrame[slot] = 0;
            Timer[slot] = 10;
            scoreValue[slot] = 100;
            state[slot] = 0;
            TemplateId[slot] = 8192;
            // SpawnArgs[0] grows by 768 after each spawn, so sweepers spawned one after another
            // are spaced 48 pixels apart horizontally.
            SpawnArgs[0] += 768;
            activeSlot = slot;
        }

        private void UpdateSweeper(int slot)
        {
            // state counts 1..200, and the frame after it reaches 200 resets it to 0 and jumps the
            // sweeper 32 pixels left. Each cycle is therefore 201 frames. AimAtTarget is called
            // once per cycle, when the count hits 100, and only if posX is at least 3840.
            bool cond = state[slot] >= 200;
            if (!cond)
            {
                state[slot]++;
                cond = !(state[slot] == 100);
                if (!cond)
                {
                    cond = posX[slot] < 3840;
                    if (!cond)
                    {
                        AimAtTarget(0, slot);
                    }
                }
            }
            else
            {
                state[slot] = 0;
                posX[slot] -= 512;
            }
            // On even frames the frame toggles between 0 and 32.
            cond = !((frameCounter2 & 1) == 0);
            if (!cond)
            {
                cond = AnimFrame[slot] >= 32;
                if (!cond)
                {
                    AnimFrame[slot] += 32;
                }
                else
                {
                    AnimFrame[slot] = 0;
                }
            }
        }

        private void SpawnGuardian(int slot)
        {
            posX[slot] = 9216;
            posY[slot] = -512;
            spriteKind[slot] = 14;
            HitWidth[slot] = 32;
            AnimFrame[slot] = 0;
            Timer[slot] = 20;
            scoreValue[slot] = 1000;
            // state 20 is a countdown that UpdateGuardianAttack lowers only on frames where
            // SfxState is 1.
            state[slot] = 20;
            TemplateId[slot] = 8193;
            activeSlot = slot;
        }

        private void UpdateGuardianAttack(int slot)
        {
            // The countdown is lowered before the zero check, so the guardian starts falling on
            // the very frame the count reaches 0.
            bool cond = !(SfxState == 1);
            if (!cond)
            {
                cond = state[slot] <= 0;
                if (!cond)
                {
                    state[slot]--;
                }
            }
            cond = !(state[slot] == 0);
            if (!cond)
            {
                // Once the count is at 0 the guardian falls 5 pixels per frame. Its frame cycles
                // through 0..224 in steps of 32, which is eight frames per loop.
                posY[slot] += 80;
                cond = AnimFrame[slot] >= 224;
                if (!cond)
                {
                    AnimFrame[slot] += 32;
                }
                else
                {
                    AnimFrame[slot] = 0;
                }
            }
            else
            {
                // While the count is still above 0, an activeCount of 2 or less sets posX to
                // 99999.
                cond = activeCount > 2;
                if (!cond)
                {
                    posX[slot] = 99999;
                }
            }
        }

        private void SpawnWallTurret(int slot)
        {
            posX[slot] = -512;
            posY[slot] = 2304;
            spriteKind[slot] = 19;
            HitWidth[slot] = 32;
            AnimFrame[slot] = 0;
            Timer[slot] = 20;
            scoreValue[slot] = 100;
            // state is an index into AnchorY, taken from SpawnArgs[0]. The turret follows that
            // anchor's height while it slides in.
            state[slot] = SpawnArgs[0];
            TemplateId[slot] = 8448;
        }

        private void UpdateWallTurret(int slot)
        {
            int frame;
            // Until posX reaches 512 the turret moves right 1 pixel per frame and copies the
            // anchor's y, showing frame 64. After that it moves right 8 pixels per frame at a
            // fixed height, showing frame 32.
            bool cond = posX[slot] >= 512;
            if (!cond)
            {
                posX[slot] += 16;
                posY[slot] = AnchorY[state[slot]];
                frame = 64;
            }
            else
            {
                posX[slot] += 128;
                frame = 32;
            }
            // The chosen frame only shows when frameCounter2 & 7 is 0 or 1. On the other six
            // frames of each eight it is 0.
            cond = (frameCounter2 & 7) <= 1;
            if (!cond)
            {
                frame = 0;
            }
            AnimFrame[slot] = frame;
        }

        private void SpawnMiniBoss(int slot)
        {
            PlaySoundEffect(20, 20);
            posX[slot] = 10240;
            posY[slot] = SpawnArgs[0];
            spriteKind[slot] = 26;
            HitWidth[slot] = 64;
            AnimFrame[slot] = 0;
            Timer[slot] = 20;
            scoreValue[slot] = 100;
            // state holds the vertical speed, which UpdateSlide adds to posY each frame.
            state[slot] = SpawnArgs[1];
            TemplateId[slot] = 8704;
        }

        private void UpdateSlide(int slot)
        {
            int speed;
            int frame;
            // At a Timer of 20 or more the slot moves 16 pixels left per frame with frame 64.
            // Below 20 it slows to 4 pixels per frame with frame 128. The frame-0 masking below
            // works the same way as in UpdateWallTurret.
            bool cond = Timer[slot] >= 20;
            if (!cond)
            {
                speed = 64;
                frame = 128;
            }
            else
            {
                speed = 256;
                frame = 64;
            }
            cond = (frameCounter2 & 7) <= 1;
            if (!cond)
            {
                frame = 0;
            }
            posX[slot] -= speed;
            posY[slot] += state[slot];
            AnimFrame[slot] = frame;
        }

        private void SpawnBoss(int slot)
        {
            // posX and posY stay 0 here because UpdateBoss rebuilds them each frame from
            // ExtraA/ExtraB. ExtraA 0x3000 is 12288, which is past the 10240 clamp, so the boss
            // starts off the right edge.
            posX[slot] = 0;
            posY[slot] = 0;
            spriteKind[slot] = 27;
            HitWidth[slot] = 36;
            AnimFrame[slot] = 0;
            // Timer 99999 keeps the boss out of the Timer <= 10 check until the fight starts, when
            // UpdateBoss sets Timer to 320.
            Timer[slot] = 99999;
            scoreValue[slot] = 5000;
            state[slot] = 0;
            Param[slot] = 0;
            ExtraA[slot] = 0x3000;
            ExtraB[slot] = 0x980;
            TemplateId[slot] = 8960;
            // The boss's slot goes into SpawnArgs[0]. Guns, cannon, spark and beam spawned
            // afterwards copy it into state and use it as their owner.
            SpawnArgs[0] = slot;
        }

        private void UpdateBoss(int slot)
        {
            Color barColor;
            int shade;
            // barLength defaults to Timer. States 0 and 1 override it: state 0 hides the bar and
            // state 1 fills it gradually.
            int barLength = Timer[slot];
            bool cond;
            switch (state[slot])
            {
                case 0:
                    // Entry slide: ExtraA falls by 32 per frame from 12288 until it is 7936 or
                    // less, which takes 136 frames.
                    cond = ExtraA[slot] <= 7936;
                    if (!cond)
                    {
                        ExtraA[slot] -= 32;
                    }
                    else
                    {
                        state[slot] = 1;
                        Param[slot] = 0;
                    }
                    barLength = 0;
                    break;
                case 1:
                    // ExtraA then creeps right 4 per frame to 8192 (64 frames), while the bar
                    // grows 8 per frame to 320 (40 frames). The bar is therefore full before the
                    // fight begins.
                    cond = ExtraA[slot] >= 8192;
                    if (!cond)
                    {
                        ExtraA[slot] += 4;
                        cond = Param[slot] >= 320;
                        if (!cond)
                        {
                            Param[slot] += 8;
                        }
                        barLength = Param[slot];
                    }
                    else
                    {
                        PlaySoundEffect(3, 3);
                        Timer[slot] = 320;
                        // The fight starts in state 2 or 3 depending on whether score is even or
                        // odd. Timer 320 also becomes the bar length from now on.
                        state[slot] = (score & 1) + 2;
                        Param[slot] = 0;
                        barLength = Timer[slot];
                    }
                    break;
                case 2:
                    // States 2 and 3 sweep ExtraB by 32 per frame between 1152 and 3712, each
                    // handing over to the other at its limit.
                    cond = ExtraB[slot] <= 1152;
                    if (!cond)
                    {
                        ExtraB[slot] -= 32;
                    }
                    else
                    {
                        state[slot] = 3;
                    }
                    break;
                case 3:
                    cond = ExtraB[slot] >= 3712;
                    if (!cond)
                    {
                        ExtraB[slot] += 32;
                    }
                    else
                    {
                        state[slot] = 2;
                    }
                    // In state 3, each frame where SfxState is 1 adds one to Param. At the
                    // sixteenth such frame the boss switches to state 4, with Param as an 80-frame
                    // pause.
                    cond = !(SfxState == 1);
                    if (!cond)
                    {
                        cond = Param[slot] >= 15;
                        if (!cond)
                        {
                            Param[slot]++;
                        }
                        else
                        {
                            state[slot] = 4;
                            Param[slot] = 80;
                        }
                    }
                    break;
                case 4:
                    cond = Param[slot] <= 0;
                    if (!cond)
                    {
                        Param[slot]--;
                    }
                    else
                    {
                        // After the pause, a boss below 2432 sweeps up fast at 64 per frame (state
                        // 5), and otherwise sweeps down fast (state 6). The fast sweep hands back
                        // to the normal sweep at the far limit.
                        cond = ExtraB[slot] <= 2432;
                        if (!cond)
                        {
                            state[slot] = 5;
                        }
                        else
                        {
                            state[slot] = 6;
                        }
                        Param[slot] = 0;
                    }
                    break;
                case 5:
                    cond = ExtraB[slot] <= 1152;
                    if (!cond)
                    {
                        ExtraB[slot] -= 64;
                    }
                    else
                    {
                        state[slot] = 3;
                    }
                    break;
                case 6:
                    cond = ExtraB[slot] >= 3712;
                    if (!cond)
                    {
                        ExtraB[slot] += 64;
                    }
                    else
                    {
                        state[slot] = 2;
                    }
                    break;
                case 7:
                    // State 7 drifts ExtraA/ExtraB down and right. Until ExtraB reaches 6400, the
                    // sprite shifts 12 pixels left each frame and its frame steps by 32 on even
                    // frames.
                    ExtraA[slot] += 8;
                    ExtraB[slot] += 32;
                    cond = ExtraB[slot] >= 6400;
                    if (!cond)
                    {
                        posX[slot] -= 192;
                        cond = !((frameCounter2 & 1) == 0);
                        if (!cond)
                        {
                            cond = AnimFrame[slot] >= 96;
                            if (!cond)
                            {
                                AnimFrame[slot] += 32;
                            }
                            else
                            {
                                PlaySoundEffect(17, 17);
                                // When the frame has passed 96, the sprite jumps to a random spot
                                // around (ExtraA, ExtraB) and plays a sound. The offsets come from
                                // RandomRange in pixels, scaled by 16, and the result is clamped
                                // to 10112 and 4992.
                                posX[slot] = ExtraA[slot] + RandomRange(-64, 16) * 16;
                                posY[slot] = ExtraB[slot] + RandomRange(-40, 24) * 16;
                                AnimFrame[slot] = 0;
                                cond = posX[slot] <= 10112;
                                if (!cond)
                                {
                                    posX[slot] = 10112;
                                }
                                cond = posY[slot] <= 4992;
                                if (!cond)
                                {
                                    posY[slot] = 4992;
                                }
                            }
                        }
                    }
                    else
                    {
                        posX[slot] = 99999;
                    }
                    break;
            }
            // For states 0 to 6 the drawn position is ExtraA/ExtraB, with x clamped to 10240.
            // State 7 keeps the position set in its own case.
            cond = state[slot] > 6;
            if (!cond)
            {
                posX[slot] = ExtraA[slot];
                posY[slot] = ExtraB[slot];
                cond = posX[slot] <= 10240;
                if (!cond)
                {
                    posX[slot] = 10240;
                }
                // Once Timer is 10 or less, the boss adds its 5000 score, switches to sprite 51,
                // sets Timer to -1 and enters state 7. The -1 Timer also hides the bar, because
                // barLength is then negative.
                cond = Timer[slot] > 10;
                if (!cond)
                {
                    AddScore(scoreValue[slot]);
                    spriteKind[slot] = 51;
                    HitWidth[slot] = 32;
                    AnimFrame[slot] = 0;
                    Timer[slot] = -1;
                    state[slot] = 7;
                }
            }
            cond = barLength <= 0;
            if (!cond)
            {
                // Precedence gives ((frameCounter2 << 3) & 255) ^ 255, which is 255 minus eight
                // times the counter modulo 256. The shade drops by 8 each frame and wraps every 32
                // frames.
                shade = frameCounter2 << 3 & 255 ^ 255;
                // Above 80 the bar pulses between yellow and white, and at 80 or below between red
                // and orange. It starts at x 160, so a full 320 ends at pixel 479.
                cond = barLength <= 80;
                if (!cond)
                {
                    barColor = Color.FromArgb(255, 255, shade);
                }
                else
                {
                    barColor = Color.FromArgb(255, shade, 0);
                }
                using (var pen = new Pen(barColor, 1f))
                    Canvas.DrawLine(pen, 160, 16, 160 + barLength - 1, 16);
                // A maroon line one pixel lower and one to the right is drawn under the colored
                // line.
                Canvas.DrawLine(Pens.Maroon, 161, 17, 160 + barLength, 17);
            }
        }

        private void SpawnBossGun(int slot)
        {
            int offsetY;
            int frame;
            int phase;
            // SpawnArgs[1] = 0 makes the upper gun: 44 pixels above the owner, frame 0, phase 0.
            // Any other value makes the lower gun: 36 pixels below, frame 48, phase 7.
            if (SpawnArgs[1] == 0)
            {
                offsetY = -704;
                frame = 0;
                phase = 0;
            }
            else
            {
                offsetY = 576;
                frame = 48;
                phase = 7;
            }
            posX[slot] = 0;
            posY[slot] = 0;
            spriteKind[slot] = 28;
            HitWidth[slot] = 48;
            AnimFrame[slot] = frame;
            Timer[slot] = 99999;
            scoreValue[slot] = 10000;
            // state is the owner slot from SpawnArgs[0], which SpawnBoss set to the boss's slot.
            state[slot] = SpawnArgs[0];
            Param[slot] = offsetY;
            ExtraA[slot] = phase;
            TemplateId[slot] = 8961;
            activeSlot = slot;
        }

        private void UpdateBossGun(int slot)
        {
            int owner = state[slot];
            // The gun stays 16 pixels left of the owner's ExtraA, at the owner's ExtraB plus the
            // offset from spawn.
            posX[slot] = ExtraA[owner] - 256;
            posY[slot] = ExtraB[owner] + Param[slot];
            bool cond = posX[slot] <= 10240;
            if (!cond)
            {
                posX[slot] = 10240;
            }
            // When the owner reaches state 2 or later, a Timer still at 99999 is lowered to 640.
            // This happens only once, since the value is no longer 99999 after that.
            cond = state[owner] < 2;
            if (!cond)
            {
                cond = !(Timer[slot] == 99999);
                if (!cond)
                {
                    Timer[slot] = 640;
                }
            }
            cond = !(state[owner] == 3);
            if (!cond)
            {
                // In the owner's state 3, each gun sets activeSlot on one frame in sixteen: phase
                // 0 at counter 0 and phase 7 at counter 7. The two guns therefore take turns.
                cond = !((frameCounter2 & 15) == ExtraA[slot]);
                if (!cond)
                {
                    activeSlot = slot;
                }
            }
            // When the owner reaches state 7 or later, the gun's Timer is set to -1.
            cond = state[owner] < 7;
            if (!cond)
            {
                Timer[slot] = -1;
            }
        }

        private void SpawnBossCannon(int slot)
        {
            posX[slot] = 0;
            posY[slot] = 0;
            spriteKind[slot] = 29;
            HitWidth[slot] = 208;
            AnimFrame[slot] = 0;
            Timer[slot] = -1;
            scoreValue[slot] = 0;
            state[slot] = SpawnArgs[0];
            TemplateId[slot] = 8962;
            activeSlot = slot;
        }

        private void UpdateBossCannon(int slot)
        {
            int owner = state[slot];
            // The cannon sits 128 pixels left of and 56 pixels above the owner. Its Timer -1 and
            // score 0 come from spawn.
            posX[slot] = ExtraA[owner] - 2048;
            posY[slot] = ExtraB[owner] - 896;
            bool cond = posX[slot] <= 10240;
            if (!cond)
            {
                posX[slot] = 10240;
            }
            // During the owner's state 2 sweep, on frames where SfxState is 1, the cannon sets
            // activeSlot and a shot velocity of -224 in x and 0 in y.
            cond = !(state[owner] == 2);
            if (!cond)
            {
                cond = !(SfxState == 1);
                if (!cond)
                {
                    activeSlot = slot;
                    ShotDeltaX = -224;
                    ShotDeltaY = 0;
                }
            }
        }

        private void SpawnBossSpark(int slot)
        {
            posX[slot] = 0;
            posY[slot] = 0;
            spriteKind[slot] = 30;
            HitWidth[slot] = 16;
            AnimFrame[slot] = 0;
            Timer[slot] = -1;
            scoreValue[slot] = 0;
            state[slot] = SpawnArgs[0];
            TemplateId[slot] = 8963;
        }

        private void UpdateBossSpark(int slot)
        {
            int owner = state[slot];
            // The spark sits 64 pixels right of and 24 pixels above the owner. On even frames its
            // frame toggles between 0 and 16.
            posX[slot] = ExtraA[owner] + 1024;
            posY[slot] = ExtraB[owner] - 384;
            bool cond = posX[slot] <= 10240;
            if (!cond)
            {
                posX[slot] = 10240;
            }
            cond = !((frameCounter2 & 1) == 0);
            if (!cond)
            {
                cond = AnimFrame[slot] >= 16;
                if (!cond)
                {
                    AnimFrame[slot] += 16;
                }
                else
                {
                    AnimFrame[slot] = 0;
                }
            }
            // Once the owner is in state 7 or later, the spark's posX is set to 99999.
            cond = state[owner] < 7;
            if (!cond)
            {
                posX[slot] = 99999;
            }
        }

        private void SpawnBossBeam(int slot)
        {
            posX[slot] = 0;
            posY[slot] = 0;
            // The beam starts with spriteKind -1 and HitWidth 0. UpdateBossBeam gives it a sprite
            // and width only while the owner is in states 4 to 6.
            spriteKind[slot] = -1;
            HitWidth[slot] = 0;
            AnimFrame[slot] = 0;
            Timer[slot] = 99999;
            scoreValue[slot] = 0;
            state[slot] = SpawnArgs[0];
            Param[slot] = 0;
            TemplateId[slot] = 8964;
        }

        private void UpdateBossBeam(int slot)
        {
            int owner = state[slot];
            int beamY;
            int beamX;
            int width;
            // When the owner is outside states 4 to 6, the beam is hidden and Param is reset to
            // 40. This rearms the countdown for the next pause.
            bool cond = state[owner] < 4 || state[owner] > 6;
            if (!cond)
            {
                cond = Param[slot] <= 0;
                if (!cond)
                {
                    Param[slot]--;
                }
                // Param counts down one per frame from 40, and the beam is placed only once Param
                // is below 2. That first happens on the 39th frame, with Param at 1.
                cond = Param[slot] >= 2;
                if (!cond)
                {
                    beamY = ExtraB[owner] - 320;
                    beamX = -896;
                    // The beam is 20 pixels above the owner's ExtraB. If that height is within
                    // [AnchorY - 640, AnchorY + 256) of anchor 1 or 2, the beam stops 16 pixels
                    // right of that anchor, and anchor 2 wins when both match. Otherwise it
                    // reaches -896.
                    cond = beamY < AnchorY[1] - 640 || !(beamY < AnchorY[1] + 256);
                    if (!cond)
                    {
                        beamX = AnchorX[1] + 256;
                    }
                    cond = beamY < AnchorY[2] - 640 || !(beamY < AnchorY[2] + 256);
                    if (!cond)
                    {
                        beamX = AnchorX[2] + 256;
                    }
                    cond = beamX >= -896;
                    if (!cond)
                    {
                        beamX = -896;
                    }
                    // Odd frames shift the start 7 pixels right, which makes the beam flicker.
                    beamX = beamX + ((frameCounter2 & 1) * 7 * 16);
                    // On the first placed frame, while Param is still 1, the start is fixed 152
                    // pixels left of the owner. That gives a width of 152 - 76 = 76 pixels.
                    cond = Param[slot] <= 0;
                    if (!cond)
                    {
                        beamX = ExtraA[owner] - 2432;
                    }
                    // Width in pixels is the distance to the owner minus 76, capped at 512.
                    // Example: ExtraA 8192 with beamX -896 gives 9088 / 16 - 76 = 492.
                    width = (ExtraA[owner] - beamX) / 16 - 76;
                    cond = width <= 512;
                    if (!cond)
                    {
                        width = 512;
                    }
                    posX[slot] = beamX;
                    posY[slot] = beamY;
                    HitWidth[slot] = width;
                    // The sound plays and sprite 31 is set only on the transition from hidden.
                    // After that the beam is just moved.
                    cond = !(spriteKind[slot] == -1);
                    if (!cond)
                    {
                        PlaySoundEffect(16, 16);
                        spriteKind[slot] = 31;
                    }
                }
            }
            else
            {
                spriteKind[slot] = -1;
                Param[slot] = 40;
            }
            // When the owner is in state 7 or later, the beam gets posX 99999 and sprite 31. This
            // overrides the -1 that the hidden branch set a few lines earlier.
            cond = state[owner] < 7;
            if (!cond)
            {
                posX[slot] = 99999;
                spriteKind[slot] = 31;
            }
        }

        private void SpawnBossDrone(int slot)
        {
            posX[slot] = 0;
            posY[slot] = 0;
            spriteKind[slot] = -1;
            HitWidth[slot] = 64;
            AnimFrame[slot] = 0;
            Timer[slot] = -1;
            scoreValue[slot] = 100;
            // The drone records the current activeSlot and that slot's TemplateId. It launches
            // later only while both still match, and it starts hidden with spriteKind -1.
            state[slot] = activeSlot;
            Param[slot] = TemplateId[activeSlot];
            TemplateId[slot] = 8965;
        }

        private void UpdateBossDrone(int slot)
        {
            int source = state[slot];
            int speed;
            int frame;
            // The drone launches when activeSlot still points at its source, the source's
            // TemplateId has not changed, and the drone is hidden. It appears 24 pixels left of
            // and 4 pixels below the source.
            bool cond = !(activeSlot == source && TemplateId[source] == Param[slot]) || !(spriteKind[slot] == -1);
            if (!cond)
            {
                PlaySoundEffect(20, 20);
                posX[slot] = posX[source] - 384;
                posY[slot] = posY[source] + 64;
                spriteKind[slot] = 26;
                AnimFrame[slot] = 0;
                Timer[slot] = 30;
                // The launch height is moved away from two bands around AnchorY[0]. A height in
                // (AnchorY - 128, AnchorY - 64] moves 64 down, and a height in [AnchorY + 320,
                // AnchorY + 384) moves 64 up.
                cond = posY[slot] <= AnchorY[0] - 128 || posY[slot] > AnchorY[0] - 64;
                if (!cond)
                {
                    posY[slot] += 64;
                }
                cond = posY[slot] < AnchorY[0] + 320 || !(posY[slot] < AnchorY[0] + 384);
                if (!cond)
                {
                    posY[slot] -= 64;
                }
                // activeSlot is cleared so that one request launches only once. It can launch
                // again only after the source sets activeSlot again.
                activeSlot = -1;
            }
            cond = spriteKind[slot] == -1;
            if (!cond)
            {
                // A launched drone moves like UpdateSlide, but its threshold is a Timer of 30.
                // Once posX goes below -1024 the drone hides again and can be launched a second
                // time.
                cond = Timer[slot] >= 30;
                if (!cond)
                {
                    speed = 64;
                    frame = 128;
                }
                else
                {
                    speed = 256;
                    frame = 64;
                }
                cond = (frameCounter2 & 7) <= 1;
                if (!cond)
                {
                    frame = 0;
                }
                posX[slot] -= speed;
                AnimFrame[slot] = frame;
                cond = posX[slot] >= -1024;
                if (!cond)
                {
                    spriteKind[slot] = -1;
                }
            }
            else
            {
                // While hidden, if the source slot's TemplateId changes, the drone gets posX 99999
                // and sprite 26.
                cond = TemplateId[source] == Param[slot];
                if (!cond)
                {
                    posX[slot] = 99999;
                    spriteKind[slot] = 26;
                }
            }
        }

        private void SpawnBonusStage(int slot)
        {
            posX[slot] = 10240;
            posY[slot] = 5120;
            spriteKind[slot] = 32;
            HitWidth[slot] = 32;
            AnimFrame[slot] = 0;
            Timer[slot] = -1;
            scoreValue[slot] = 0;
            state[slot] = 0;
            // Param 100 is the wait before the bonus stage starts. Both SpawnArgs counters are
            // reset: state 2 of UpdateBonusStage waits on SpawnArgs[0] and checks SpawnArgs[1].
            Param[slot] = 100;
            TemplateId[slot] = 9216;
            SpawnArgs[0] = 0;
            SpawnArgs[1] = 0;
        }

        private void UpdateBonusStage(int slot)
        {
            int pressed;
            int shade;
            // Bit 0 of FrameFlags is cleared (&= -2) every time it is seen set, in any state. A
            // press therefore counts once, even in states that ignore it.
            bool cond = (FrameFlags & 1) == 0;
            if (!cond)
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
                    // State 0 waits 100 frames, then plays a sound, sets StageCode 1 and moves to
                    // state 1.
                    cond = Param[slot] <= 0;
                    if (!cond)
                    {
                        Param[slot] -= 1;
                    }
                    else
                    {
                        PlaySoundEffect(2, 2);
                        StageCode = 1;
                        state[slot] = 1;
                    }
                    break;
                case 1:
                    // In state 1 a press sets PhaseCode and StageCode -1 and moves to state 2. The
                    // lines below are still drawn on that same frame.
                    cond = pressed == 0;
                    if (!cond)
                    {
                        PhaseCode = 32772;
                        StageCode = -1;
                        state[slot] = 2;
                    }
                    // The shade is 255 minus four times the counter modulo 256, so it ramps every
                    // 64 frames. Lines at y 144 and 175 are drawn only when the shade is at least
                    // 80.
                    shade = frameCounter2 << 2 & 255 ^ 255;
                    cond = shade < 80;
                    if (!cond)
                    {
                        using (var pen = new Pen(Color.FromArgb(0, shade, shade), 1f))
                        {
                            Canvas.DrawLine(pen, 0, 144, 639, 144);
                            Canvas.DrawLine(pen, 0, 175, 639, 175);
                        }
                    }
                    break;
                case 2:
                    // State 2 waits until SpawnArgs[0] reads 0. Then the bonus is 10000 if
                    // SpawnArgs[1] equals 10 and 0 otherwise, followed by a 66-frame wait.
                    cond = !(SpawnArgs[0] == 0);
                    if (!cond)
                    {
                        cond = !(SpawnArgs[1] == 10);
                        if (!cond)
                        {
                            scoreValue[slot] = 10000;
                        }
                        else
                        {
                            scoreValue[slot] = 0;
                        }
                        state[slot] = 3;
                        Param[slot] = 66;
                    }
                    break;
                case 3:
                    cond = Param[slot] <= 0;
                    if (!cond)
                    {
                        Param[slot] -= 1;
                    }
                    else
                    {
                        // After the wait, a non-zero bonus plays a sound, sets StageCode 2, adds
                        // the score and shows it for 100 frames. A zero bonus just sets posX to
                        // 99999.
                        cond = scoreValue[slot] <= 0;
                        if (!cond)
                        {
                            PlaySoundEffect(5, 5);
                            StageCode = 2;
                            AddScore(scoreValue[slot]);
                            state[slot] = 4;
                            Param[slot] = 100;
                        }
                        else
                        {
                            posX[slot] = 99999;
                        }
                    }
                    break;
                case 4:
                    // The bonus text is drawn only on even frames, so it blinks. After the 100
                    // frames StageCode goes back to -1.
                    cond = !((frameCounter2 & 1) == 0);
                    if (!cond)
                    {
                        DrawCenteredText("" + scoreValue[slot], 160, Color.Cyan, Color.Navy);
                    }
                    cond = Param[slot] <= 0;
                    if (!cond)
                    {
                        Param[slot] -= 1;
                    }
                    else
                    {
                        StageCode = -1;
                        posX[slot] = 99999;
                    }
                    break;
            }
        }

        private void SpawnBonusTarget(int slot)
        {
            int speed;
            int frame;
            // Bit 0 of the target index sets the direction (clear gives -1, set gives +1) and bit
            // 1 sets the speed (set gives 112, clear gives 128). Examples: index 0 gives -128, 1
            // gives +128, 2 gives -112 and 3 gives +112.
            bool cond = !((SpawnArgs[0] & 1) == 0);
            if (!cond)
            {
                speed = -1;
            }
            else
            {
                speed = 1;
            }
            cond = !((SpawnArgs[0] & 2) == 0);
            if (!cond)
            {
                speed *= 112;
            }
            else
            {
                speed *= 128;
            }
            // Indices 9 and above use frame 32, and lower ones frame 0.
            cond = SpawnArgs[0] >= 9;
            if (!cond)
            {
                frame = 0;
            }
            else
            {
                frame = 32;
            }
            posX[slot] = 10240;
            posY[slot] = 2304;
            spriteKind[slot] = 32;
            HitWidth[slot] = 32;
            AnimFrame[slot] = frame;
            Timer[slot] = 99999;
            scoreValue[slot] = 0;
            state[slot] = 0;
            // Param spaces the targets 64 pixels apart starting at 16 pixels: index 0 gives 256
            // and index 3 gives (192 + 16) × 16 = 3328. ExtraB keeps the signed speed, and
            // SpawnArgs[0] is then advanced for the next target.
            Param[slot] = (SpawnArgs[0] * 64 + 16) * 16;
            ExtraA[slot] = 0;
            ExtraB[slot] = speed;
            TemplateId[slot] = 9217;
            SpawnArgs[0]++;
        }
    }
}
