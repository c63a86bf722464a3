/*
 * Runs the game one tick at a time: UpdateFrame steps a state machine on gameMode (0 reset, 1
 * play, 2 pause, 3 continue countdown, 4 game-over hold) and pads each tick to about 30 ms. The
 * key and mouse handlers only set bits in FrameFlags, which UpdateFrame, UpdateShip and
 * UpdateWeaponPhase read on the next tick. A play tick updates three groups of parallel slot
 * arrays: 16 background slots, 16 anchor slots for the ship, options, shots and laser, and 64 pool
 * slots. DrawSpriteLayer then draws them through Canvas, and Refresh leads to OnPaint, which
 * copies backBuffer to the window.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Arcade
{
    public partial class GameForm : Form
    {
        /// <summary>
        /// The gameMode blocks are tested one after another, not as else-if, so a mode set in one
        /// block runs its own block in the same tick. Mode 0 falls straight into a play frame, and
        /// a loss that sets mode 3 inside UpdateShip shows the first continue prompt at once. The
        /// tick ends by sleeping in 1 ms steps until 30 ms after it began; a tick that already took
        /// longer still sleeps once.
        /// </summary>
        void UpdateFrame()
        {
            var deadline = Environment.TickCount + 30;
            // 25 lies past the sound indices 0..24 that ReleaseSounds frees, so no call counts as
            // a repeat in PlaySoundEffect until a sound has played this tick.
            lastSound = 25;
            // Mode 4 ends by setting mode 0. Here all three slot groups are cleared, and the
            // 0x8000 requests left by ResetBackground and ResetObjects make the first play frame
            // run their setup.
            if (gameMode == 0)
            {
                ResetBackground();
                ResetObjects();
                ResetPool();
                mirrorWidth = 0;
                StageCode = -1;
                // Carries the high score value into the score for the attract screen. DrawHud then
                // takes the HIGH branch because highScore <= score.
                score = highScore;
                // With lives at 0, the next loss of the ship goes to the continue countdown
                // instead of taking a life.
                lives = 0;
                pauseEnabled = 0;
                gameMode = 1;
                frameCounter2 = 0;
            }
            if (gameMode == 1)
            {
                // Until the script sets pauseEnabled, pause requests are thrown away, so pause never
                // works in the attract mode.
                if (pauseEnabled == 0)
                    FrameFlags &= ~2;
                // Bit 2 is a one-shot pause request from Escape. It is cleared before gameMode
                // changes, so the mode 2 block later in this tick does not see it and unpause at
                // once.
                if ((FrameFlags & 2) != 0)
                {
                    FrameFlags &= ~2;
                    Text = AppName + "  [PAUSE]";
                    gameMode = 2;
                }
                else
                {
                    // frameCounter2 is the shared timebase for blinking, pulses and
                    // every-other-tick effects. The mask keeps it in 0..65535 during play, and
                    // modes 3 and 4 reuse it as a countdown.
                    frameCounter2++;
                    frameCounter2 &= 0xffff;
                    // UpdatePattern runs before any drawing, so a solid fill from
                    // ShowBackdropColor lands under every layer.
                    UpdatePattern();
                    // The draw order sets the layers: background slots 0-15 first, then the laser
                    // anchor 14 behind the pool, then pool slots 63..0, then the trail, then
                    // anchors 13..0 on top.
                    DrawSpriteLayer(backgroundX, backgroundY, backgroundImage, backgroundWidth, backgroundFrame, 0, 15);
                    // UpdateShip must come before UpdateShots and UpdateWeaponPhase, because they
                    // read the SfxState hold count, PhaseCode and the anchor positions it has just
                    // set for this tick.
                    UpdateShip();
                    UpdateShots();
                    UpdateWeaponPhase();
                    DrawSpriteLayer(AnchorX, AnchorY, ImageIndex, ImageWidth, ImageFrame, 14, 15);
                    UpdateWorld();
                    DrawSpriteLayer(posX, posY, spriteKind, HitWidth, AnimFrame, 0, 63);
                    DrawTrail();
                    DrawSpriteLayer(AnchorX, AnchorY, ImageIndex, ImageWidth, ImageFrame, 0, 13);
                    DetectHits();
                    DrawStageText();
                    DrawHud();
                    Refresh();
                }
            }
            if (gameMode == 2)
            {
                // Only a new Escape press resumes play. Nothing is redrawn while paused, so the
                // last play frame stays in backBuffer for OnPaint.
                if ((FrameFlags & 2) != 0)
                {
                    FrameFlags &= ~2;
                    Text = AppName;
                    gameMode = 1;
                }
            }
            // UpdateShip enters mode 3 with frameCounter2 at 133, and the count drops once per
            // tick. Each 33-tick step plays the same sound and lowers the digit that DrawStageText
            // shows as StageCode - 3: 133 shows 3, 100 shows 2, 66 shows 1 and 33 shows 0.
            if (gameMode == 3)
            {
                if (frameCounter2 == 133)
                {
                    PlaySoundEffect(23, 10);
                    StageCode = 6;
                }
                if (frameCounter2 == 100)
                {
                    PlaySoundEffect(23, 10);
                    StageCode = 5;
                }
                if (frameCounter2 == 66)
                {
                    PlaySoundEffect(23, 10);
                    StageCode = 4;
                }
                if (frameCounter2 == 33)
                {
                    PlaySoundEffect(23, 10);
                    StageCode = 3;
                }
                if (frameCounter2 <= 0)
                {
                    // At the end of the count, a held bit 1 (any non-Escape key or a mouse button)
                    // continues with score 0 and 5 lives. Play resumes with the PhaseCode 0x8007
                    // that UpdateShip set before entering this mode, so the ship flies back in.
                    // Otherwise the game is over.
                    if ((FrameFlags & 1) != 0)
                    {
                        StageCode = -1;
                        score = 0;
                        lives = 5;
                        gameMode = 1;
                        frameCounter2 = 0;
                    }
                    else
                    {
                        PlaySoundEffect(10, 10);
                        StageCode = 7;
                        gameMode = 4;
                        // At about 30 ms a tick, 233 ticks hold the screen for about 7 seconds
                        // before mode 0.
                        frameCounter2 = 233;
                    }
                }
                else
                    frameCounter2--;
                // The frozen scene shows only the background and pool layers. UpdatePattern is not
                // called, so nothing moves, and anchors such as the ship and shots are left out. A
                // black fill at alpha 144 dims it under the text. When the count has just ended
                // with no continue, this draw already shows GAME OVER.
                DrawSpriteLayer(backgroundX, backgroundY, backgroundImage, backgroundWidth, backgroundFrame, 0, 15);
                DrawSpriteLayer(posX, posY, spriteKind, HitWidth, AnimFrame, 0, 63);
                using (var shade = new SolidBrush(Color.FromArgb(144, Color.Black)))
                    Canvas.FillRectangle(shade, 0, 0, WindowWidth, WindowHeight);
                DrawStageText();
                DrawHud();
                Refresh();
            }
            // Mode 4 draws nothing and does not call Refresh, so the last mode 3 frame stays on
            // screen until the count reaches 0.
            if (gameMode == 4)
            {
                if (frameCounter2 <= 0)
                    gameMode = 0;
                else
                    frameCounter2--;
            }
            do
                System.Threading.Thread.Sleep(1);
            while (Environment.TickCount < deadline);
        }

        /// <summary>
        /// Playback is stopped first, with a null sound and SND_SYNC, before the 25 pinned handles
        /// whose addresses PlaySoundEffect passes are freed.
        /// </summary>
        void ReleaseSounds()
        {
            PlaySound(IntPtr.Zero, IntPtr.Zero, SND_SYNC);
            for (var i = 0; i < 25; i++) soundBuffers[i].Free();
        }

        /// <summary>
        /// Any key except Escape sets bit 1, the held bit read by UpdateShip and the continue
        /// prompt, together with bit 256, which marks the key as already down so auto-repeated
        /// KeyDown events change nothing. Escape sets bit 512 the same way, plus the one-shot bit
        /// 2. Bit 512 keeps a held Escape from asking for pause again until KeyUp.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            switch (e.KeyCode)
            {
                default: if ((FrameFlags & 256) == 0) FrameFlags |= 257; break;
                case Keys.Escape: if ((FrameFlags & 512) == 0) FrameFlags |= 514; break;
            }
        }

        /// <summary>
        /// Releasing clears both bits of the matching pair. The mouse handlers share bits 1 and 256
        /// with the non-Escape keys, so one release ends the hold for all of them.
        /// </summary>
        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            switch (e.KeyCode)
            {
                default: FrameFlags &= ~257; break;
                case Keys.Escape: FrameFlags &= ~514; break;
            }
        }

        /// <summary>
        /// Any mouse button acts like a non-Escape key.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if ((FrameFlags & 256) == 0) FrameFlags |= 257;
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            FrameFlags &= ~257;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.DrawImage(backBuffer, 0, 0, WindowWidth, WindowHeight);
            // A nonzero mirrorWidth mirrors a strip of width mirrorWidth, copied from just left
            // of the right edge, into the rightmost mirrorWidth pixels. The source starts at x =
            // 640 - 2*mirrorWidth - 4. For example, mirrorWidth 10 copies x 616..625 into x
            // 630..639.
            if (mirrorWidth > 0)
            {
                // Clone returns a new bitmap, which is disposed once drawn. The flip reverses it
                // horizontally, so the strip appears mirrored.
                var strip = backBuffer.Clone(new Rectangle(WindowWidth - mirrorWidth * 2 - 4, 0, mirrorWidth, WindowHeight), backBuffer.PixelFormat);
                strip.RotateFlip(RotateFlipType.RotateNoneFlipX);
                e.Graphics.DrawImage(strip, WindowWidth - mirrorWidth, 0, mirrorWidth, WindowHeight);
                strip.Dispose();
            }
        }

        /// <summary>
        /// The shadow copy is drawn first, one pixel right and down, so the main color covers it
        /// except along that edge.
        /// </summary>
        void DrawShadowedText(string text, int x, int y, Color color, Color shadowColor)
        {
            using (var shadow = new SolidBrush(shadowColor))
            using (var brush = new SolidBrush(color))
            {
                Canvas.DrawString(text, labelFont, shadow, x + 1, y + 1);
                Canvas.DrawString(text, labelFont, brush, x, y);
            }
        }

        /// <summary>
        /// Text is centered across the full window width inside a 20-pixel-high box at y.
        /// MeasureTrailingSpaces makes trailing spaces count toward the centered width. The shadow
        /// box is shifted one pixel right and down.
        /// </summary>
        void DrawCenteredText(string text, int y, Color color, Color shadowColor)
        {
            using (var sf = new StringFormat() { Alignment = StringAlignment.Center, FormatFlags = StringFormatFlags.MeasureTrailingSpaces })
            using (var shadow = new SolidBrush(shadowColor))
            using (var brush = new SolidBrush(color))
            {
                Canvas.DrawString(text, labelFont, shadow, new RectangleF(1, y + 1, WindowWidth, 20), sf);
                Canvas.DrawString(text, labelFont, brush, new RectangleF(0, y, WindowWidth, 20), sf);
            }
        }

        /// <summary>
        /// Walks the slot range from last down to first, so lower indices are drawn later and cover
        /// higher ones. All five arrays are read at the same index.
        /// </summary>
        void DrawSpriteLayer(int[] x, int[] y, int[] image, int[] width, int[] frame, int first, int last)
        {
            for (var i = last; i >= first; i--)
            {
                // Slot kind -1 marks an empty slot. Positions are stored in sixteenths of a pixel,
                // so /16 gives screen pixels. The sprite frame is the column strip starting at
                // frame[i] with width width[i].
                if (image[i] != -1)
                    Canvas.DrawImage(sprites[image[i]], x[i] / 16, y[i] / 16, new Rectangle(frame[i], 0, width[i], sprites[image[i]].Height), GraphicsUnit.Pixel);
            }
        }

        /// <summary>
        /// SND_MEMORY plays the pinned buffer directly, and SND_ASYNC returns at once. With
        /// SND_NOSTOP, PlaySound fails instead of interrupting, so a smaller priority number wins.
        /// After a priority-24 shot sound, PlaySoundEffect(7, 7) gets no SND_NOSTOP and cuts in,
        /// while PlaySoundEffect(22, 24) after a priority-10 sound does get it.
        /// </summary>
        void PlaySoundEffect(int sound, int priority)
        {
            var flags = SND_ASYNC | SND_MEMORY;
            // SND_NOSTOP is added when the same sound repeats or the new priority is higher than
            // the current one; in either case a playing sound is not cut off. The stored sound
            // and priority change only when playback actually starts.
            if (sound == lastSound || priority > lastPriority) flags |= SND_NOSTOP;
            if (PlaySound(soundBuffers[sound].AddrOfPinnedObject(), IntPtr.Zero, flags))
            {
                lastSound = sound;
                lastPriority = priority;
            }
        }

        /// <summary>
        /// Both ends are inclusive: RandomRange(24, 32) calls Next(9), which gives 0..8, so the
        /// result is 24..32. A min greater than max makes Next throw.
        /// </summary>
        int RandomRange(int min, int max)
        {
            return random.Next(max - min + 1) + min;
        }

        /// <summary>
        /// StageCode picks one message set, and -1 or any value outside 0..9 draws nothing. The
        /// press-key prompts blink on bit 0x10 of frameCounter2: shown for 16 ticks, hidden for 16.
        /// </summary>
        void DrawStageText()
        {
            switch (StageCode)
            {
                case 0:
                    if ((frameCounter2 & 0x10) == 0)
                        DrawCenteredText("P U S H   A N Y   K E Y", 195, Color.Red, Color.Maroon);
                    DrawCenteredText("2015 ixneno", 240, Color.White, Color.Navy);
                    break;
                case 1:
                    DrawCenteredText("B O N U S   S T A G E", 40, Color.Yellow, Color.Red);
                    if ((frameCounter2 & 0x10) == 0)
                        DrawCenteredText("P U S H   A N Y   K E Y", 256, Color.Red, Color.Maroon);
                    break;
                case 2: DrawCenteredText("P E R F E C T   B O N U S", 136, Color.Yellow, Color.Red); break;
                case 3:
                case 4:
                case 5:
                case 6:
                    DrawCenteredText("C O N T I N U E ?", 120, Color.White, Color.Navy);
                    DrawCenteredText($"{StageCode - 3}", 135, Color.Cyan, Color.Navy);
                    // The highlighted answer follows bit 1 live. YES shows while a key or mouse
                    // button is held, the same test mode 3 makes when its count ends.
                    if ((FrameFlags & 1) != 0)
                    {
                        DrawCenteredText("[ Y E S ]", 165, Color.Yellow, Color.Red);
                        DrawCenteredText("N O", 180, Color.Gray, Color.Black);
                    }
                    else
                    {
                        DrawCenteredText("Y E S", 165, Color.Gray, Color.Black);
                        DrawCenteredText("[  N O  ]", 180, Color.Yellow, Color.Red);
                    }
                    break;
                case 7: DrawCenteredText("G A M E   O V E R", 150, Color.Red, Color.Maroon); break;
                case 8:
                    DrawCenteredText("M I S S I O N   C O M P L E T E D", 69, Color.Yellow, Color.Red);
                    // Only the fixed labels are drawn here, at x 159; this method fills in no
                    // numbers.
                    DrawShadowedText("LEFT  BONUS  10000 *    =", 159, 138, Color.White, Color.Navy);
                    DrawShadowedText("CLEAR BONUS   1000 *    =", 159, 162, Color.White, Color.Navy);
                    break;
                case 9:
                    DrawCenteredText("F I N .", 150, Color.White, Color.Navy);
                    DrawCenteredText("THANK YOU FOR PLAYING", 240, Color.Cyan, Color.Navy);
                    DrawCenteredText("SEE YOU AGAIN", 256, Color.Cyan, Color.Navy);
                    break;
            }
        }

        /// <summary>
        /// Because highScore is raised to score here, the high score follows the score from the
        /// moment it is reached. Lives are right-aligned in two characters, and the laser gauge
        /// sits below the score.
        /// </summary>
        void DrawHud()
        {
            string text;
            if (highScore <= score)
            {
                highScore = score;
                text = $"{highScore}";
                // PadLeft(8) right-aligns the number in 8 characters; longer numbers are not cut.
                DrawShadowedText("HIGH  " + text.PadLeft(8), 126, 285, Color.Yellow, Color.Red);
            }
            else
            {
                text = $"{score}";
                DrawShadowedText("SCORE " + text.PadLeft(8), 126, 285, Color.White, Color.Navy);
            }
            text = $"{lives}";
            DrawShadowedText("LEFT " + text.PadLeft(2), 439, 285, Color.White, Color.Navy);
            // pulse cycles 0..248 in steps of 8 every 32 frames. It drives the pulsing gauge colors.
            var pulse = (frameCounter2 & 31) * 8;
            Color color;
            if (laserStage == 0)
                color = Color.Gold;
            else
                color = Color.FromArgb(0, 248 - pulse, 255);
            // The navy outline, one pixel right and down, is a shadow under the white outline
            // drawn last.
            Canvas.DrawRectangle(Pens.Navy, 191, 305, 319, 10);
            // In stage 1 the whole gauge area flashes under the fill, with pulse 0..248 in the
            // blue channel.
            if (laserStage == 1)
                using (var flash = new SolidBrush(Color.FromArgb(255, 255, pulse)))
                    Canvas.FillRectangle(flash, 190, 304, 320, 11);
            // laserGauge is the gauge fill width in pixels, ranging from 0 to 320.
            using (var fill = new SolidBrush(color))
                Canvas.FillRectangle(fill, 190, 304, laserGauge, 11);
            Canvas.DrawRectangle(Pens.White, 190, 304, 319, 10);
            // FIRE! blinks on bit 8 of frameCounter2 while laserStage is 2 or more.
            if (laserStage <= 1)
                DrawShadowedText("LASER", 126, 300, Color.White, Color.Navy);
            else if ((frameCounter2 & 8) == 0)
                DrawShadowedText("FIRE!", 126, 300, Color.Yellow, Color.Red);
        }

        void ResetBackground()
        {
            for (var i = 0; i < 16; i++)
            {
                backgroundX[i] = backgroundY[i] = backgroundWidth[i] = backgroundFrame[i] = 0;
                backgroundImage[i] = -1;
            }
            for (var i = 0; i < 2; i++)
                backgroundParams[i] = 0;
            // Bit 0x8000 on the pattern code requests a one-time spawn on the next UpdatePattern.
            // The low bits choose the pattern, with 0 being the star field.
            backgroundPattern = 0x8000;
        }

        /// <summary>
        /// The pending bit is cleared before setup so the setup runs once, and the per-tick routine
        /// then runs in the same tick. Codes other than 0..2 run nothing, and the slots keep
        /// whatever they last held.
        /// </summary>
        void UpdatePattern()
        {
            if ((backgroundPattern & 0x8000) != 0)
            {
                backgroundPattern &= ~0x8000;
                switch (backgroundPattern)
                {
                    case 0: SetUpStarField(); break;
                    case 1: SetUpTiles(); break;
                    case 2: SetUpBackdrop(); break;
                }
            }
            switch (backgroundPattern)
            {
                case 0: ScrollStarField(); break;
                case 1: ScrollTiles(); break;
                case 2: ShowBackdropColor(); break;
            }
        }

        /// <summary>
        /// Slots 0..14 become 2-pixel-wide stars cut from a random column 0..62 of image 0. X runs
        /// 0..630 pixels in steps of 10 (0xa0 sixteenths), and Y runs 16..304 pixels in steps of 8
        /// (0x80 sixteenths). Slot 15 is a full-width image 1 at the origin; DrawSpriteLayer draws
        /// it first, so it stays behind the stars.
        /// </summary>
        void SetUpStarField()
        {
            for (var i = 0; i <= 14; i++)
            {
                backgroundX[i] = RandomRange(0, 63) * 0xa0;
                backgroundY[i] = RandomRange(2, 38) * 0x80;
                backgroundImage[i] = 0;
                backgroundWidth[i] = 2;
                backgroundFrame[i] = RandomRange(0, 62);
            }
            backgroundX[15] = backgroundY[15] = backgroundFrame[15] = 0;
            backgroundImage[15] = 1;
            backgroundWidth[15] = 640;
        }

        /// <summary>
        /// Nine 80-pixel tiles of image 2 start at 0, 80, ..., 640 pixels, one more than the
        /// 640-pixel width needs, so a tile is ready at the right edge while another wraps. Slots
        /// 9..15 are emptied, including slot 15 left by the star field.
        /// </summary>
        void SetUpTiles()
        {
            for (var i = 0; i <= 8; i++)
            {
                backgroundX[i] = i * 80 * 16;
                backgroundY[i] = 0;
                backgroundImage[i] = 2;
                backgroundWidth[i] = 80;
                backgroundFrame[i] = 0;
            }
            for (var i = 9; i <= 15; i++)
                backgroundImage[i] = -1;
        }

        /// <summary>
        /// Moves every tile left by backgroundParams[0] sixteenths. A tile at or past -80 pixels
        /// jumps 720 pixels right to the end of the row; at -1290 it becomes 10230, about 639
        /// pixels. With backgroundParams[1] = 1, ticks 8..15 of every 16 use frame column 80 and
        /// the rest use column 0.
        /// </summary>
        void ScrollTiles()
        {
            int i;
            // The tile frame alternates every 8 frames only when backgroundParams[1] has bit 0 set.
            if (((frameCounter2 >> 3) & backgroundParams[1]) == 1)
                i = 80;
            else
                i = 0;
            for (var j = 0; j <= 8; j++)
            {
                backgroundX[j] -= backgroundParams[0];
                if (backgroundX[j] <= -1280)
                    backgroundX[j] += 80 * 16 * 9;
                backgroundFrame[j] = i;
            }
        }

        /// <summary>
        /// Shows image 3 full width in slot 0 and empties slots 1..15.
        /// </summary>
        void SetUpBackdrop()
        {
            backgroundX[0] = backgroundY[0] = backgroundFrame[0] = 0;
            backgroundImage[0] = 3;
            backgroundWidth[0] = 640;
            for (var i = 1; i <= 15; i++)
                backgroundImage[i] = -1;
        }

        /// <summary>
        /// The solid fill goes straight to Canvas, and slot 0 is emptied so the background layer
        /// does not paint image 3 over it. Example: 0x203040 gives r 32, g 48, b 64.
        /// </summary>
        void ShowBackdropColor()
        {
            if (backgroundParams[0] == 0)
                backgroundImage[0] = 3;
            else
            {
                backgroundImage[0] = -1;
                // backgroundParams[0] is read as a 0xRRGGBB color. A value of 0 shows backdrop image 3
                // instead of a solid fill.
                var r = (backgroundParams[0] & 0xff0000) >> 16;
                var g = (backgroundParams[0] & 0xff00) >> 8;
                var b = backgroundParams[0] & 0xff;
                using (var backdrop = new SolidBrush(Color.FromArgb(r, g, b)))
                    Canvas.FillRectangle(backdrop, 0, 0, WindowWidth, WindowHeight);
            }
        }

        /// <summary>
        /// Clears the 16 anchor slots: kind -1 means empty and AnchorHit -1 means no contact. The
        /// ship counters all start at 0.
        /// </summary>
        void ResetObjects()
        {
            for (var i = 0; i <= 15; i++)
            {
                AnchorX[i] = AnchorY[i] = ImageWidth[i] = ImageFrame[i] = 0;
                ImageIndex[i] = AnchorHit[i] = -1;
            }
            // Bit 0x8000 asks UpdateShip to run phase 0 setup once. That setup hides the ship
            // and its options.
            PhaseCode = 0x8000;
            playerSpeed = invulnerableTime = optionSpread = trailShade = SfxState = laserStage = laserGauge = recoilTime = 0;
        }

        /// <summary>
        /// PhaseCode holds the ship phase in its low bits and 0x8000 as a one-shot setup request,
        /// which is handled first. The setup restores the ship (image 4, 48 wide) in slot 0 and
        /// both options (image 5, 32 wide) in slots 1 and 2, then sets start values for the phase.
        /// The phase switch moves AnchorX[0]. optionSpread picks a spreadTable row whose columns
        /// give the ship X, the option X and Y offsets, and a value XORed into the trail shade.
        /// </summary>
        void UpdateShip()
        {
            int shade, jitter, optionX, optionY, blink;
            if ((PhaseCode & 0x8000) != 0)
            {
                PhaseCode &= ~0x8000;
                ImageIndex[0] = 4; ImageWidth[0] = 48;
                ImageIndex[1] = 5; ImageWidth[1] = 32;
                ImageIndex[2] = 5; ImageWidth[2] = 32;
                switch (PhaseCode)
                {
                    case 0: ImageIndex[0] = ImageIndex[1] = ImageIndex[2] = -1; optionSpread = 0; break;
                    case 1: break;
                    case 2: playerSpeed = 7; break;
                    case 3: optionSpread = 8; break;
                    case 4: PlaySoundEffect(7, 7); AnchorX[0] = -2048; optionSpread = 0; break;
                    case 5: AnchorX[0] = spreadTable[optionSpread, 0]; playerSpeed = -16; break;
                    case 6: AnchorX[0] = 10240; playerSpeed = -192; break;
                    case 7: PlaySoundEffect(7, 7); AnchorX[0] = -1600; playerSpeed = 640; invulnerableTime = 96; optionSpread = 0; laserStage = laserGauge = recoilTime = 0; break;
                    case 8: PlaySoundEffect(7, 7); AnchorX[0] = spreadTable[optionSpread, 0]; playerSpeed = -128; break;
                    case 9: break;
                    case 10: PlaySoundEffect(11, 11); ImageIndex[0] = 9; ImageWidth[0] = 48; ImageFrame[0] = 0; playerSpeed = 0; break;
                }
            }
            if ((FrameFlags & 1) != 0 && PhaseCode >= 1 && PhaseCode <= 3)
            {
                // SfxState is 1 on the first held tick, 2 on the next, and stops at 20. A release,
                // or any phase outside 1..3, resets it to 0. UpdateShots uses this count to space
                // shots.
                if (SfxState < 20) SfxState++;
            }
            else
                SfxState = 0;
            if (invulnerableTime > 0)
                invulnerableTime--;
            shade = 0;
            switch (PhaseCode)
            {
                case 0: break;
                case 1:
                    shade = 0;
                    // A held button requests phase 2 for the next tick, and the trail shows at
                    // once with shade 255.
                    if (SfxState > 0) { PhaseCode = 0x8002; shade = 255; }
                    if (optionSpread > 0) optionSpread--;
                    // Phases 1 and 2 switch to phase 10 (destroyed) once invulnerableTime has run
                    // out and something has hit the ship.
                    if (invulnerableTime == 0 && AnchorHit[0] != -1) PhaseCode = 0x800A;
                    AnchorX[0] = spreadTable[optionSpread, 0];
                    shade ^= spreadTable[optionSpread, 3];
                    break;
                // Phase 2 spreads the options one row per tick up to row 8. playerSpeed serves as
                // a countdown here: holding keeps it at 7, and after release at full spread it
                // counts down 7 ticks, then plays a sound and requests phase 1.
                case 2:
                    shade = 255;
                    if (SfxState > 0)
                        playerSpeed = 7;
                    if (optionSpread < 8)
                        optionSpread++;
                    else
                    {
                        if (playerSpeed > 0)
                            playerSpeed--;
                        else
                        {
                            PlaySoundEffect(23, 24);
                            PhaseCode = 0x8001;
                            shade = 0;
                        }
                    }
                    if (invulnerableTime == 0 && AnchorHit[0] != -1) PhaseCode = 0x800A;
                    AnchorX[0] = spreadTable[optionSpread, 0];
                    shade ^= spreadTable[optionSpread, 3];
                    break;
                case 3:
                    // invulnerableTime is lowered before this test, so during phase 3 it reads 2,
                    // 1, 2, 1 after this line. The frame choice below then alternates the ship
                    // between its blink frame and frame 96.
                    if (invulnerableTime == 0) invulnerableTime = 2;
                    // Quartering optionSpread drops the option spread row down quickly while the
                    // laser fires. For example, 8 becomes 2, then 0.
                    optionSpread >>= 2;
                    // During recoil the ship shakes 8 pixels left on odd ticks, otherwise 1 pixel.
                    // With recoil on an odd tick, 1 * 8 * 16 = 128 sixteenths come off AnchorX[0].
                    if (recoilTime > 0)
                        jitter = 8;
                    else
                        jitter = 1;
                    AnchorX[0] = spreadTable[optionSpread, 0] - (frameCounter2 & 1) * jitter * 16;
                    break;
                // Phase 4 moves the ship right 32 pixels per tick until it passes 640 pixels, then
                // requests phase 0, which hides it.
                case 4:
                    AnchorX[0] += 512;
                    if (AnchorX[0] > 10240)
                        PhaseCode = 0x8000;
                    break;
                // Phase 5 starts at -16 sixteenths per tick and speeds up leftward by 8 each tick
                // until the ship reaches -80 pixels, then requests phase 0.
                case 5:
                    AnchorX[0] += playerSpeed;
                    playerSpeed -= 8;
                    if (AnchorX[0] <= -1280)
                        PhaseCode = 0x8000;
                    break;
                // Phase 6 enters from 640 pixels at 12 pixels per tick, easing by 2 sixteenths per
                // tick down to 2 pixels per tick. It stops on its spreadTable X and enters phase
                // 1.
                case 6:
                    AnchorX[0] += playerSpeed;
                    if (playerSpeed < -32)
                        playerSpeed += 2;
                    if (AnchorX[0] <= spreadTable[optionSpread, 0])
                    {
                        AnchorX[0] = spreadTable[optionSpread, 0];
                        PhaseCode = 0x8001;
                    }
                    break;
                // Phase 7 starts 100 pixels left of the screen moving right at 40 pixels per tick,
                // with 96 ticks of invulnerability. The speed drops by 32 each tick, so after 24
                // ticks it is -128. The ship then drifts back left 8 pixels per tick until it
                // reaches its spreadTable X and enters phase 1.
                case 7:
                    AnchorX[0] += playerSpeed;
                    if (playerSpeed > -128)
                        playerSpeed -= 32;
                    else
                    {
                        if (AnchorX[0] <= spreadTable[optionSpread, 0])
                        {
                            AnchorX[0] = spreadTable[optionSpread, 0];
                            PhaseCode = 0x8001;
                        }
                    }
                    break;
                // Phase 8 starts moving left at 8 pixels per tick, gains 32 sixteenths per tick
                // rightward, and requests phase 0 once past 640 pixels.
                case 8:
                    AnchorX[0] += playerSpeed;
                    playerSpeed += 32;
                    if (AnchorX[0] > 10240)
                        PhaseCode = 0x8000;
                    break;
                case 9:
                    if (optionSpread > 0)
                        optionSpread--;
                    AnchorX[0] = spreadTable[optionSpread, 0];
                    break;
                // Phase 10 uses playerSpeed as a tick count from 0 to 48 while the wreck drifts
                // left 6 pixels per tick. Counts 0..7 show four 48-pixel frames for two ticks
                // each; count 5 gives (5 >> 1) * 48 = 96. From count 8 the ship is hidden, and
                // from 40 the options draw in. At 48, phase 7 is requested and a life is taken, or
                // with none left mode 3 starts its countdown.
                case 10:
                    AnchorX[0] -= 96;
                    if (playerSpeed < 8)
                        ImageFrame[0] = (playerSpeed >> 1) * 48;
                    else
                        ImageIndex[0] = -1;
                    if (playerSpeed >= 40)
                    {
                        if (optionSpread > 0)
                            optionSpread--;
                    }
                    if (playerSpeed < 48)
                        playerSpeed++;
                    else
                    {
                        PhaseCode = 0x8007;
                        if (lives > 0)
                            lives--;
                        else
                        {
                            gameMode = 3;
                            frameCounter2 = 133;
                        }
                    }
                    break;
            }
            // DrawTrail reads trailShade later in the frame, and 0 draws no trail lines.
            trailShade = shade;
            optionX = spreadTable[optionSpread, 1];
            optionY = spreadTable[optionSpread, 2];
            // Shifts bind tighter than &, so blink is bit 1 of frameCounter2 and flips every 2
            // ticks.
            blink = frameCounter2 >> 1 & 1;
            // Only the normal ship image gets the fixed height of 144 pixels and a frame here. The
            // wreck image 9 keeps the frame set by phase 10.
            if (ImageIndex[0] == 4)
            {
                AnchorY[0] = 2304;
                if ((invulnerableTime & 1) == 0)
                    ImageFrame[0] = blink * 48;
                else
                    ImageFrame[0] = 96;
            }
            // Options sit at the ship position plus the row's offsets, with slot 2 mirrored
            // vertically. A touching option (AnchorHit set) shows frame 64 in slot 1 or 160 in
            // slot 2; otherwise slot 2 uses frames 96 and 128.
            if (ImageIndex[1] == 5)
            {
                AnchorX[1] = AnchorX[0] + optionX;
                AnchorY[1] = AnchorY[0] + optionY;
                if (AnchorHit[1] == -1)
                    ImageFrame[1] = blink * 32;
                else
                    ImageFrame[1] = 64;
            }
            if (ImageIndex[2] == 5)
            {
                AnchorX[2] = AnchorX[0] + optionX;
                AnchorY[2] = AnchorY[0] - optionY;
                if (AnchorHit[2] == -1)
                    ImageFrame[2] = (blink + 3) * 32;
                else
                    ImageFrame[2] = 160;
            }
        }

        /// <summary>
        /// Draws one line from near the ship's right edge (31 pixels in, 15 or 16 down) to the
        /// middle of each option, in color (0, trailShade, 255). FromArgb throws unless trailShade
        /// is within 0..255.
        /// </summary>
        void DrawTrail()
        {
            if (trailShade != 0)
            {
                var p0 = AnchorX[0] / 16;
                var p1 = AnchorY[0] / 16;
                using (var pen = new Pen(Color.FromArgb(0, trailShade, 255)))
                {
                    Canvas.DrawLine(pen, p0 + 31, p1 + 15, AnchorX[1] / 16 + 16, AnchorY[1] / 16 + 16);
                    Canvas.DrawLine(pen, p0 + 31, p1 + 16, AnchorX[2] / 16 + 16, AnchorY[2] / 16 + 15);
                }
            }
        }

        /// <summary>
        /// Slots 3..7 hold ship shots, and slots 8..9 and 10..11 hold the shots of options 1 and 2.
        /// A spark (kind 10) lives one frame and is cleared at the start of the next call. A flying
        /// shot (kind 6) moves right 28 pixels per tick and shows frame 48; a new shot keeps frame
        /// 0 for the frame it is spawned in.
        /// </summary>
        void UpdateShots()
        {
            for (var cy = 3; cy <= 11; cy++)
            {
                // hit is read before the slot changes, and it indexes pool arrays such as Timer.
                int hit = AnchorHit[cy];
                if (ImageIndex[cy] == 10) ImageIndex[cy] = -1;
                if (ImageIndex[cy] == 6)
                {
                    if (hit == -1)
                    {
                        AnchorX[cy] += 16 * 28;
                        ImageFrame[cy] = 16 * 3;
                        if (AnchorX[cy] > 10240) ImageIndex[cy] = -1;
                    }
                    else
                    {
                        // A linked pool object whose Timer lies between 10 and 99999 makes the shot
                        // bounce off with a random kick. Otherwise the shot is sent off screen. In
                        // both cases it becomes a one-frame spark, kind 10.
                        if (Timer[hit] > 10 && Timer[hit] < 99999)
                        {
                            PlaySoundEffect(18, 18);
                            AnchorX[cy] += RandomRange(24, 32) * 16;
                            AnchorY[cy] -= RandomRange(4, 12) * 16;
                        }
                        else
                            AnchorX[cy] = 10240;
                        ImageIndex[cy] = 10;
                        ImageWidth[cy] = 24;
                        ImageFrame[cy] = 0;
                    }
                }
            }
            // While laserStage is 0 or 1, a ship shot fires when SfxState & 3 is 1, at held counts
            // 1, 5, 9, 13 and 17. One hold therefore gives at most five shots before the count
            // stops at 20. Each shot takes the first free slot of 3..7, and none fires if all five
            // are busy.
            if (laserStage <= 1)
            {
                if ((SfxState & 3) == 1)
                {
                    for (var cy = 3; cy <= 7; cy++)
                    {
                        if (ImageIndex[cy] == -1)
                        {
                            PlaySoundEffect(24, 24);
                            AnchorX[cy] = AnchorX[0] + 16 * 48;
                            AnchorY[cy] = AnchorY[0] + 16 * 12;
                            ImageIndex[cy] = 6;
                            ImageWidth[cy] = 48;
                            ImageFrame[cy] = 0;
                            break;
                        }
                    }
                }
                // Option shots fire only on the first press frame and only when the options are
                // spread out (optionSpread > 0). Each option has two slots.
                if (SfxState == 1 && optionSpread > 0)
                {
                    // Each option takes the first free slot of its own pair, starting 32 pixels
                    // right and 12 down from the option. These shots play no sound.
                    for (var cy = 8; cy <= 9; cy++)
                    {
                        if (ImageIndex[cy] == -1)
                        {
                            AnchorX[cy] = AnchorX[1] + 32 * 16;
                            AnchorY[cy] = AnchorY[1] + 16 * 12;
                            ImageIndex[cy] = 6;
                            ImageWidth[cy] = 48;
                            ImageFrame[cy] = 0;
                            break;
                        }
                    }
                    for (var cy = 10; cy <= 11; cy++)
                    {
                        if (ImageIndex[cy] == -1)
                        {
                            AnchorX[cy] = AnchorX[2] + 32 * 16;
                            AnchorY[cy] = AnchorY[2] + 16 * 12;
                            ImageIndex[cy] = 6;
                            ImageWidth[cy] = 48;
                            ImageFrame[cy] = 0;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// laserStage steps from 0 to 4. Each tick the glow and beam slots 12..14 are emptied
        /// first, and only the current stage refills them. caught counts the options whose
        /// AnchorHit is set, from 0 to 2.
        /// </summary>
        void UpdateWeaponPhase()
        {
            var caught = 0;
            if (AnchorHit[1] != -1)
                caught++;
            if (AnchorHit[2] != -1)
                caught++;
            ImageIndex[12] = ImageIndex[13] = ImageIndex[14] = -1;
            switch (laserStage)
            {
                // Stage 0 fills the gauge by 5 per touching option per tick. With both options
                // touching, 320 is reached in 32 ticks, and stage 1 begins with the gauge emptied.
                case 0:
                    if (caught > 0)
                    {
                        laserGauge += caught * 5;
                        if (laserGauge >= 320)
                        {
                            PlaySoundEffect(15, 15);
                            laserStage = 1;
                            laserGauge = 0;
                        }
                        else
                            PlaySoundEffect(22, 24);
                    }
                    break;
                // Stage 1 charges 10 per tick, only while the button is held in phase 2, so a
                // 32-tick hold reaches 320 and stage 2. Letting go or leaving phase 2 empties the
                // gauge, but the stage stays 1.
                case 1:
                    if (caught > 0) PlaySoundEffect(22, 24);
                    if (SfxState > 0 && PhaseCode == 2)
                    {
                        laserGauge += 10;
                        if (laserGauge >= 320)
                        {
                            PlaySoundEffect(14, 14);
                            laserStage = 2;
                            laserGauge = 320;
                        }
                    }
                    else
                        laserGauge = 0;
                    break;
                // Stage 2 shows glow image 7 sixteen pixels up and left of each option, the two in
                // opposite frames. Releasing in phase 2 requests phase 3 and opens stage 3.
                case 2:
                    AnchorX[12] = AnchorX[1] - 256;
                    AnchorY[12] = AnchorY[1] - 256;
                    ImageIndex[12] = 7;
                    ImageWidth[12] = 64;
                    ImageFrame[12] = (frameCounter2 & 1) * 64;
                    AnchorX[13] = AnchorX[2] - 256;
                    AnchorY[13] = AnchorY[2] - 256;
                    ImageIndex[13] = 7;
                    ImageWidth[13] = 64;
                    ImageFrame[13] = 64 - ImageFrame[12];
                    if (caught > 0) PlaySoundEffect(22, 24);
                    if (SfxState == 0 && PhaseCode == 2)
                    {
                        PlaySoundEffect(13, 13);
                        PhaseCode = 0x8003;
                        laserStage = 3;
                        recoilTime = 0;
                    }
                    break;
                // A fresh press during stage 3 (SfxState 1) starts an 8-tick recoil when none is
                // running. The gauge drains 4 per tick, so a full 320 lasts 80 ticks; during
                // recoil it drains only 1 every other tick.
                case 3:
                    if (SfxState == 1 && recoilTime == 0)
                        recoilTime = 8;
                    int shake, drain;
                    if (recoilTime > 0)
                    {
                        recoilTime--;
                        shake = 16 * 8;
                        drain = frameCounter2 & 1;
                    }
                    else
                    {
                        shake = 16 * 2;
                        drain = 4;
                    }
                    // The beam sits at 112 px and shakes by shake/16 px on odd frames: 8 px during
                    // the 8-frame recoil and 2 px otherwise.
                    AnchorX[14] = (16 * (112 + ((frameCounter2 & 1) * shake >> 4)));
                    AnchorY[14] = 0;
                    ImageIndex[14] = 8;
                    ImageWidth[14] = 16 * 33;
                    ImageFrame[14] = 0;
                    laserGauge -= drain;
                    if (laserGauge <= 0)
                    {
                        laserStage = 4;
                        laserGauge = 0;
                    }
                    break;
                // Stage 4 moves the beam right 128 pixels per tick from its last position, since
                // slot 14's AnchorX is not cleared above. Past 640 pixels, the ship returns to
                // phase 1 and the gauge cycle restarts at stage 0.
                case 4:
                    AnchorX[14] += 32 * 16 * 4;
                    ImageIndex[14] = 8;
                    if (AnchorX[14] > 10240)
                    {
                        PhaseCode = 0x8001;
                        laserStage = 0;
                    }
                    break;
            }
        }

        /// <summary>
        /// Empties all 64 pool slots: kind -1 is the empty mark that DrawSpriteLayer skips.
        /// TargetIndex and activeSlot go to -1, and every other per-slot value, SpawnArgs and
        /// counter go to 0.
        /// </summary>
        void ResetPool()
        {
            for (var i = 0; i <= 63; i++)
            {
                posX[i] = posY[i] = HitWidth[i] = AnimFrame[i] = Timer[i] = scoreValue[i] = state[i] = Param[i] = ExtraA[i] = ExtraB[i] = TemplateId[i] = 0;
                spriteKind[i] = TargetIndex[i] = -1;
            }
            for (var i = 0; i <= 3; i++)
                SpawnArgs[i] = 0;
            SpawnDelay = activeCount = currentSlot = repeatCount = scriptRow = 0;
            activeSlot = -1;
            ShotDeltaX = ShotDeltaY = 0;
        }

    }
}
