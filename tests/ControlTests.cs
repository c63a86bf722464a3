/*
 * Checks the player controls and combat through the Game harness, which steps GameForm one frame
 * at a time and reads or writes its private fields by reflection. Each test starts from Playing,
 * which runs past the title into play and sets SpawnDelay high so no scripted enemy arrives. The
 * test then places its own objects in pool slots with SpawnMissile or SpawnTurret. It feeds Space
 * or Escape presses, runs a set number of frames and compares PhaseCode, score, lives and the pool
 * arrays with expected values. Positions are in sixteenths of a pixel.
 */
using System.Windows.Forms;
using Xunit;

namespace Arcade.Tests
{
    public class ControlTests
    {
        /// <summary>A started game whose script holds, so the test places its own objects.</summary>
        static Game Playing()
        {
            var game = new Game();
            game.Frames(50);
            game.Press();
            // PhaseCode 6 is the value TitleTests sees 20 frames after the start press; SpawnDelay
            // is written only once that phase is reached.
            while (game["PhaseCode"] != 6)
                game.Frames();
            game["SpawnDelay"] = 100000;
            // The wait ends in PhaseCode 1, the phase the tests below start from before they press
            // or place objects.
            while (game["PhaseCode"] != 1)
                game.Frames();
            return game;
        }

        /// <summary>
        /// SpawnArgs[0] gives the spawn y, and posX is overwritten afterwards so the missile starts
        /// at a chosen column; the default 10240 is the same right-hand limit that OnField uses for
        /// the field.
        /// </summary>
        static void SpawnMissile(Game game, int slot, int y, int x = 10240)
        {
            game.Array("SpawnArgs")[0] = y;
            game.Call("SpawnMissile", slot);
            game.Array("posX")[slot] = x;
        }

        [Fact]
        public void HoldSpreadsOptionsAndFiresReleaseFolds()
        {
            using (var game = Playing())
            {
                // Twelve held frames spread the options fully: optionSpread 8 is the last
                // spreadTable row, whose y offset 2048 puts option 1 that far below the ship and
                // option 2 that far above.
                game.KeyDown();
                game.Frames(12);
                Assert.Equal(2, game["PhaseCode"]);
                Assert.Equal(8, game["optionSpread"]);
                var y = game.Array("AnchorY");
                Assert.Equal(2048, y[1] - y[0]);
                Assert.Equal(2048, y[0] - y[2]);
                Assert.Equal(6, game.Array("ImageIndex")[3]);

                // After release, 20 frames fold back to row 0, whose y offset is 256, and
                // PhaseCode returns to 1.
                game.KeyUp();
                game.Frames(20);
                Assert.Equal(1, game["PhaseCode"]);
                Assert.Equal(0, game["optionSpread"]);
                Assert.Equal(256, game.Array("AnchorY")[1] - game.Array("AnchorY")[0]);
            }
        }

        [Fact]
        public void ShotKillsAndScoresButBouncesOffArmour()
        {
            using (var game = Playing())
            {
                // The missile sits on the ship's row at y 2304 and x 4800. Two pressed frames and
                // eight frames of flight kill it for 100 points, and its slot switches to template
                // 0x9900.
                SpawnMissile(game, 20, 2304, 4800);
                game.Press(2);
                game.Frames(8);
                Assert.Equal(100, game["score"]);
                Assert.Equal(0x9900, game.Array("TemplateId")[20]);

                // The turret has 20 hit points: a shot bounces off it and takes only 10.
                game.Array("SpawnArgs")[0] = 2304;
                game.Array("SpawnArgs")[1] = 1;
                game.Call("SpawnTurret", 21);
                game.Array("posX")[21] = 4800;
                game.Press(2);
                game.Frames(8);
                // Timer holds the turret's hit points: 20 less 10 leaves 10, and the score stays
                // 100 because the turret survives.
                Assert.Equal(10, game.Array("Timer")[21]);
                Assert.Equal(100, game["score"]);
            }
        }

        [Fact]
        public void OptionCatchesBulletAndChargesLaserThenFires()
        {
            using (var game = Playing())
            {
                // The gauge starts at 316, four short of the 320 used with a ready laser
                // elsewhere, so one caught bullet moves laserStage from 0 to 1.
                game["laserGauge"] = 316;
                SpawnMissile(game, 10, 2752, 4000);
                game["activeSlot"] = 10;
                game.Call("SpawnEnemyBullet", 11);
                // Up to 40 frames are run, stopping as soon as an option has caught the bullet;
                // the caught bullet's Timer is then -1.
                for (var i = 0; i < 40 && game["laserStage"] == 0; i++)
                    game.Frames();
                Assert.Equal(1, game["laserStage"]);
                Assert.Equal(-1, game.Array("Timer")[11]);

                // Forty held frames bring laserStage 2 and image 7 on orb anchor 12. Release then
                // fires: stage 3, PhaseCode 3 and image 8 on laser anchor 14.
                game.KeyDown();
                game.Frames(40);
                Assert.Equal(2, game["laserStage"]);
                Assert.Equal(7, game.Array("ImageIndex")[12]);
                game.KeyUp();
                game.Frames(2);
                Assert.Equal(3, game["laserStage"]);
                Assert.Equal(3, game["PhaseCode"]);
                Assert.Equal(8, game.Array("ImageIndex")[14]);
            }
        }

        [Fact]
        public void LaserHitsForFiveAndPaysHundred()
        {
            using (var game = Playing())
            {
                game.Array("SpawnArgs")[0] = 2304;
                game.Array("SpawnArgs")[1] = 1;
                game.Call("SpawnTurret", 21);
                game.Array("posX")[21] = 8000;
                game["laserStage"] = 3;
                game["laserGauge"] = 320;
                // This state fires the laser at once. Over three frames it hits the turret at x
                // 8000 twice, 5 each, so 20 drops to 10, and each hit pays 100, giving 200.
                game["PhaseCode"] = 0x8003;
                game.Frames(3);
                Assert.Equal(20 - 5 * 2, game.Array("Timer")[21]);
                Assert.Equal(200, game["score"]);
            }
        }

        [Fact]
        public void ShipHitLosesLifeAndRespawnsFromLeft()
        {
            using (var game = Playing())
            {
                // A missile starting at x 2560 reaches the ship within 20 frames, giving PhaseCode
                // 10. Fifty frames later the ship is back in PhaseCode 7 with lives down from 5 to
                // 4 and invulnerableTime running.
                SpawnMissile(game, 20, 2304, 2560);
                game.Frames(20);
                Assert.Equal(10, game["PhaseCode"]);
                game.Frames(50);
                Assert.Equal(4, game["lives"]);
                Assert.Equal(7, game["PhaseCode"]);
                Assert.True(game["invulnerableTime"] > 0);
            }
        }

        [Fact]
        public void LastDeathAsksToContinueThenGameOver()
        {
            using (var game = Playing())
            {
                // With no lives left, the same hit leads to gameMode 3 after 70 frames and
                // StageCode 6 one frame later.
                game["lives"] = 0;
                game["score"] = 700;
                SpawnMissile(game, 20, 2304, 2560);
                game.Frames(70);
                Assert.Equal(3, game["gameMode"]);
                game.Frames();
                Assert.Equal(6, game["StageCode"]);

                // Held at zero: the game goes on with a fresh score and five lives.
                game["frameCounter2"] = 1;
                // Space is held while frameCounter2 runs out from 1; the game continues with score
                // 0, five lives and gameMode 1.
                game.KeyDown();
                game.Frames(2);
                game.KeyUp();
                Assert.Equal(1, game["gameMode"]);
                Assert.Equal(0, game["score"]);
                Assert.Equal(5, game["lives"]);

                // Not held: GAME OVER, then the title.
                game["lives"] = 0;
                // PhaseCode 0x800A restarts the death sequence. With no key held, StageCode 7 and
                // gameMode 4 follow. The next run-out returns gameMode 1 with the title template
                // 0x100 in slot 0.
                game["PhaseCode"] = 0x800A;
                game.Frames(50);
                game["frameCounter2"] = 1;
                game.Frames(2);
                Assert.Equal(7, game["StageCode"]);
                Assert.Equal(4, game["gameMode"]);
                game["frameCounter2"] = 1;
                game.Frames(3);
                Assert.Equal(1, game["gameMode"]);
                Assert.Equal(0x100, game.Array("TemplateId")[0]);
            }
        }

        [Fact]
        public void EscapePausesGameButNotTitle()
        {
            using (var game = new Game())
            {
                // On the title, an Escape press and release leave gameMode at 1.
                game.Frames(2);
                game.KeyDown(Keys.Escape);
                game.Frames(2);
                game.KeyUp(Keys.Escape);
                Assert.Equal(1, game["gameMode"]);

            }
            using (var game = Playing())
            {
                // In play, one press gives gameMode 2 and appends [PAUSE] to the window title, and
                // frameCounter2 stays still for five frames.
                game.KeyDown(Keys.Escape);
                game.Frames();
                game.KeyUp(Keys.Escape);
                Assert.Equal(2, game["gameMode"]);
                Assert.EndsWith("[PAUSE]", game.Form.Text);
                var frame = game["frameCounter2"];
                game.Frames(5);
                Assert.Equal(frame, game["frameCounter2"]);

                // A second press resumes: gameMode 1, no PAUSE in the title, and frameCounter2
                // moving again.
                game.KeyDown(Keys.Escape);
                game.Frames(2);
                game.KeyUp(Keys.Escape);
                Assert.Equal(1, game["gameMode"]);
                Assert.DoesNotContain("PAUSE", game.Form.Text);
                Assert.True(game["frameCounter2"] > frame);
            }
        }
    }
}
