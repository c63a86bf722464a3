/*
 * Checks the title and start: after 60 frames slot 0 holds template 0x100, one press begins a game
 * with score 0 and five lives, and 20 frames later the title is gone and PhaseCode is 6.
 */
using Xunit;

namespace Arcade.Tests
{
    public class TitleTests
    {
        [Fact]
        public void TitleShowsThenPressStartsGame()
        {
            using (var game = new Game())
            {
                game.Frames(60);
                Assert.Equal(0x100, game.Array("TemplateId")[0]);
                Assert.Equal(384, game.Array("HitWidth")[0]);
                Assert.Equal(0, game["StageCode"]);

                game.Press();
                Assert.Equal(-1, game["StageCode"]);
                Assert.Equal(0, game["score"]);
                Assert.Equal(5, game["lives"]);

                game.Frames(20);
                Assert.Equal(0, game.Count(0x100));
                Assert.Equal(6, game["PhaseCode"]);
                Assert.InRange(game.Array("AnchorX")[0], 1025, 10239);
            }
        }
    }
}
