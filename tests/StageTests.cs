/*
 * Checks the stage script. Each test either installs its own script rows or starts a game with
 * Start and jumps to a row. It then runs frames until an expected object, bullet or value appears.
 * Rows are located with Row, Find and Stage by their command and argument rather than by fixed
 * index, so the tests follow the script's layout. Counts by template id check which objects a
 * stage or boss brings. Each wait is bounded by Until, so a stage that never delivers fails
 * instead of hanging.
 */
using Xunit;

namespace Arcade.Tests
{
    public class StageTests
    {
        /// <summary>A game in play whose script has been moved to the given row.</summary>
        static Game At(System.Func<Game, int> row)
        {
            // Start waits until the ship can be steered; Jump then clears the pool and moves
            // scriptRow to the chosen row.
            var game = new Game();
            game.Start();
            game.Jump(row(game));
            return game;
        }

        [Fact]
        public void ScriptWaitsForBusySlotThenForEmptyFieldThenEnds()
        {
            using (var game = new Game())
            {
                game.Frames();
                game.Call("ResetPool");
                game.Array("SpawnArgs")[0] = 1024;
                // Each row is a command and two arguments: two spawns of template 0x200 into slot
                // 5, a 0 row, an 8 row and 65535. After three frames scriptRow is still 1 because
                // slot 5 is taken.
                game.Set("script", new int[,] { { 0x200, 5, 1 }, { 0x200, 5, 1 }, { 0, -1, 0 }, { 8, 1, 0 }, { 65535, 0, 0 } });
                game.Frames(3);
                Assert.Equal(1, game["scriptRow"]);
                Assert.Equal(1, game.Count(0x200));

                // posX 99999 puts the first missile past the field's right edge. Within two frames
                // slot 5 is refilled by the second row, and the 0 row then waits with score still
                // 0.
                game.Array("posX")[5] = 99999;
                game.Frames(2);
                Assert.Equal(3, game["scriptRow"]);
                Assert.Equal(1, game.Count(0x200));
                Assert.Equal(0, game["score"]);

                // Sending the second missile off empties the field: the 0 row passes, command 8
                // adds one point and 65535 leaves gameMode 0.
                game.Array("posX")[5] = 99999;
                game.Frames(2);
                Assert.Equal(1, game["score"]);
                Assert.Equal(0, game["gameMode"]);
            }
        }

        [Fact]
        public void Stage1BringsMissilesAndTheirBullets()
        {
            using (var game = new Game())
            {
                game.Start();
                // In stage 1 a bullet from a 0x200 object is expected within 100 frames, with a
                // 0x200 object still drawn on the field.
                Assert.True(game.Until(() => game.BulletOf(0x200), 100));
                Assert.NotEqual(-1, game.OnField(0x200));
            }
        }

        [Fact]
        public void Stage2BringsFightersFromTheLeft()
        {
            using (var game = At(g => g.Stage(2)))
            {
                // Fighters, template 0x1000, appear with posX below 1024 and fire within 120
                // frames.
                Assert.True(game.Until(() => game.OnField(0x1000) != -1, 90));
                Assert.True(game.Array("posX")[game.OnField(0x1000)] < 1024);
                Assert.True(game.Until(() => game.BulletOf(0x1000), 120));
            }
        }

        [Fact]
        public void Stage3BossSpawnsItsPartsAndFillsItsHealthBar()
        {
            // The first row with command 2 and argument 2 starts the stage 3 boss. After 32 frames
            // backgroundPattern is 2, 0x2300 is in slot 1 and its parts are counted by template.
            using (var game = At(g => g.Find(2, 2, 1)))
            {
                game.Frames(32);
                Assert.Equal(2, game["backgroundPattern"]);
                Assert.Equal(1, game.Count(0x2300));
                Assert.Equal(2, game.Count(0x2301));
                Assert.Equal(2, game.Count(0x2305));
                Assert.Equal(1, game.Count(0x2302));
                Assert.Equal(1, game.Count(0x2303));
                Assert.Equal(1, game.Count(0x2304));
                Assert.Equal(0x2300, game.Array("TemplateId")[1]);
                // Once the boss reaches state 2, its Timer reads 320.
                Assert.True(game.Until(() => game.Array("state")[1] >= 2, 220));
                Assert.Equal(320, game.Array("Timer")[1]);
            }
        }

        [Fact]
        public void BonusStageHitsPayAndAllTenGivePerfectBonus()
        {
            // The first row with command 3 and argument 8 starts the bonus stage; StageCode 1
            // comes with ten 0x2401 targets.
            using (var game = At(g => g.Find(3, 8, 1)))
            {
                Assert.True(game.Until(() => game["StageCode"] == 1, 200));
                Assert.Equal(10, game.Count(0x2401));
                // Every target held still at the ship's height, so the fly-through hits all ten.
                for (var i = 0; i < 64; i++)
                    if (game.Array("TemplateId")[i] == 0x2401)
                    {
                        game.Array("posY")[i] = 2304;
                        game.Array("ExtraA")[i] = game.Array("ExtraB")[i] = 0;
                    }
                var lives = game["lives"];
                game.Press(2);
                // A two-frame press gives PhaseCode 4, the fly-through.
                Assert.Equal(4, game["PhaseCode"]);
                // The nine paid hits average 3000, so together they pay 27000.
                Assert.True(game.Until(() => game["StageCode"] == 2, 300));
                // Nine targets pay 1000, 1500, ... 5000, the tenth is a 1UP, and PERFECT adds 10000.
                Assert.Equal(27000 + 10000, game["score"]);
                Assert.Equal(lives + 1, game["lives"]);
            }
        }

        [Fact]
        public void Stage4LaysTilesAndScrollsItsGround()
        {
            // The first row with command 2 and argument 1 sets backgroundPattern 1 with image 2 in
            // channel 0. Channel 1 then moves 64 left per frame, and 0x2600 and then 0x2500
            // objects appear.
            using (var game = At(g => g.Find(2, 1, 1)))
            {
                game.Frames(2);
                Assert.Equal(1, game["backgroundPattern"]);
                Assert.Equal(2, game.Array("backgroundImage")[0]);
                var x = game.Array("backgroundX")[1];
                game.Frames();
                Assert.Equal(x - 64, game.Array("backgroundX")[1]);
                Assert.True(game.Until(() => game.OnField(0x2600) != -1, 60));
                Assert.True(game.Until(() => game.OnField(0x2500) != -1, 80));
            }
        }

        [Fact]
        public void Stage5BringsFireballsFromTheBottom()
        {
            using (var game = At(g => g.Stage(5)))
            {
                // Template 0x3000 is expected on the field within 90 frames of the start of stage
                // 5.
                Assert.True(game.Until(() => game.OnField(0x3000) != -1, 90));
            }
        }

        [Fact]
        public void Stage5PlatformLeaderLaunchesWithoutLaserAndTheOthersDropOutAfterIt()
        {
            // The game starts three rows before the first 0x3600 row. After three frames the
            // leader in slot 43 has a Timer, slots 44 to 46 hold -1, and laserStage is still 0.
            using (var game = At(g => g.Row(0x3600) - 3))
            {
                game.Frames(3);
                Assert.Equal(0, game["laserStage"]);
                var health = game.Array("Timer");
                Assert.NotEqual(-1, health[43]);
                for (var i = 44; i <= 46; i++)
                    Assert.Equal(-1, health[i]);

                // Within 800 frames slot 43 stops being 0x3600, and five frames later no 0x3600
                // remains.
                Assert.True(game.Until(() => game.Array("TemplateId")[43] != 0x3600, 800));
                Assert.True(game.Until(() => game.Count(0x3600) == 0, 5));
            }
        }

        [Fact]
        public void Stage6BringsSwayersThatAim()
        {
            using (var game = At(g => g.Stage(6)))
            {
                // A bullet from a 0x4000 object is expected within 250 frames of the start of
                // stage 6.
                Assert.True(game.Until(() => game.BulletOf(0x4000), 250));
            }
        }

        [Fact]
        public void FinalBossTugOfWarIsWonByPressingAndLostWithout()
        {
            // The second row with command 2 and argument 2 brings the final boss: one 0x4700, one
            // each of 0x4701 to 0x4705, and PhaseCode 9.
            using (var game = At(g => g.Find(2, 2, 2)))
            {
                game.Frames(32);
                Assert.Equal(1, game.Count(0x4700));
                for (var t = 0x4701; t <= 0x4705; t++)
                    Assert.Equal(1, game.Count(t));
                Assert.Equal(9, game["PhaseCode"]);

                // Without presses the meter falls, the boss beam takes a life and it comes again.
                Engage(game);
                var lives = game["lives"];
                // Without presses the boss reaches state 6, a life is lost, and state 1 starts the
                // next round.
                Assert.True(game.Until(() => game.Array("state")[1] == 6, 120));
                Assert.True(game.Until(() => game["lives"] < lives, 120));
                Assert.True(game.Until(() => game.Array("state")[1] == 1, 200));

                // Pressing all along pushes the meter past 420: the boss dies, worth only 100
                // once it has won a round.
                Engage(game);
                var score = game["score"];
                // Each pass presses for two frames and waits one while the boss is in state 5;
                // state 8 marks the defeat.
                for (var i = 0; i < 60 && game.Array("state")[1] == 5; i++)
                {
                    game.Press(2);
                    game.Frames();
                }
                Assert.Equal(8, game.Array("state")[1]);
                Assert.Equal(score + 100, game["score"]);
            }
        }

        /// <summary>As if the boss had come in and the player had the laser ready: releasing fires it.</summary>
        static void Engage(Game game)
        {
            game.Array("state")[1] = 4;
            // 0x198 * 16 places the boss at pixel 0x198 in pool units. The press and release fire
            // the ready laser, which turns state 4 into state 5.
            game.Array("posX")[1] = 0x198 * 16;
            game["PhaseCode"] = 0x8001;
            game["laserStage"] = 2;
            game["laserGauge"] = 320;
            game.Press(2);
            game.Frames(2);
            Assert.Equal(5, game.Array("state")[1]);
        }

        [Fact]
        public void TallyPaysLivesAndStagesCleared()
        {
            using (var game = At(g => g.Row(0x4900)))
            {
                game["score"] = 5006;
                game["lives"] = 3;
                game.Frames(2);
                Assert.Equal(8, game["StageCode"]);
                // From the 0x4900 row, two frames reach StageCode 8 and add 10000 for each of the
                // three lives and 1000 for each of six stages: 5006 + 30000 + 6000.
                Assert.Equal(5006 + 3 * 10000 + 6 * 1000, game["score"]);
            }
        }
    }
}
