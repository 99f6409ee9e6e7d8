/*
 * Drives the real game through TestGame, one test per job, and judges each job by the pixels of
 * the frames it draws. Each test starts its own TestGame and reaches a state with helpers such as
 * StartRun, WaitForWave, KillWave, ToCorner and Die. It then compares single pixels with a
 * placeholder texture's tint, or compares the width of the light text pixels in an area with the
 * font's MeasureString width. Screen builds a separate UI whose Update gets a made-up MouseState
 * and the game, and its effect shows in the frames drawn next. Centre and Tolerance turn the drawn
 * player into a position accurate to half a pixel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;
using static DSYS.Tests.TestGame;

namespace DSYS.Tests
{
    /// <summary>One test for each job in JOBS.md, through the real Game1.</summary>
    public class JobTests
    {
        /// <summary>
        /// Indexed by wave: entry 0 is the start screen and the first pause (Job01, Job09), and
        /// entries 1 and 2 are the first two waves (Job06).
        /// </summary>
        static readonly Color[] Backgrounds = { new Color(17, 56, 89), new Color(21, 22, 89), new Color(89, 47, 26) };

        /// <summary>Sets up a screen the way Game1.LoadContent does.</summary>
        static T Screen<T>(TestGame g) where T : UI, new()
        {
            // The new() constraint lets any UI subclass be built here.
            var ui = new T();
            // 800 and 480 are the window size that every pixel index in these tests assumes (index
            // = y * 800 + x).
            ui.Initalize(g.Content.Load<Texture2D>("ButtonDefault"), g.Content.Load<Texture2D>("ButtonHover"), g.Content.Load<Texture2D>("ButtonPressed"), 800, 480,
                g.Content.Load<SpriteFont>("RalewayRegular"), g.Content.Load<SpriteFont>("RalewayBold"), g.Content.Load<SpriteFont>("Righteous"), 0, 0);
            return ui;
        }

        static readonly Color PlayerBullet = new Color(242, 218, 172);
        /// <summary>
        /// Band where the start screen's title is drawn: 340 to 351 columns of text while it shows,
        /// and none once a run begins.
        /// </summary>
        static readonly Rectangle TitleArea = new Rectangle(0, 90, 800, 160);

        [Fact]
        public void Job01_StartShowsStartScreen()
        {
            using var g = new TestGame();
            var px = g.Frames(2);

            Assert.Equal(WindowArea, g.GraphicsDevice.Viewport.Bounds);
            // Pixel (5, 5), near the top-left corner, shows the background.
            Assert.Equal(Backgrounds[0], px[5 * 800 + 5]);
            // (330, 310) lies on the OK button, drawn unhovered because TestGame's first Update
            // moves the mouse to (0, 0).
            Assert.Equal(g.Tint("ButtonDefault"), px[310 * 800 + 330]);
            // Width adds one to the outer columns, so a span of 225 to 574 counts as 350.
            Assert.InRange(Width(TestGame.Span(px, TitleArea)), 340, 351);
            // The credit ends at the bottom-right corner, measured with the bold font that draws it.
            float credit = g.Content.Load<SpriteFont>("RalewayBold").MeasureString("Made by Bratavan Ralletro").X;
            var span = TestGame.Span(px, new Rectangle(400, 455, 400, 25));
            // The left edge must fall where a right-aligned string begins: a credit 200 wide gives
            // 600 to 604.
            Assert.InRange(span.Left, 800 - credit, 800 - credit + 4);
            Assert.InRange(span.Right, 795, 799);
        }

        [Fact]
        public void Job02_OkClickBeginsRunWithHudAndPlayerInMiddle()
        {
            using var g = new TestGame();
            g.Frames(1);
            var start = Screen<StartscreenUI>(g);
            // A press alone does not leave the start screen, so the title still shows in the next
            // frame.
            start.Update(TestGame.MouseAt(400, 330, true), g);
            Assert.InRange(Width(TestGame.Span(g.Frames(1), TitleArea)), 340, 351);
            // Releasing inside the button completes the click, which begins the run.
            start.Update(TestGame.MouseAt(400, 330, false), g);
            var px = g.Frames(1);

            Assert.Equal(g.Tint("Player"), px[240 * 800 + 400]);
            // A Right of -1 means Span found no light pixel in the title band.
            Assert.Equal(-1, TestGame.Span(px, TitleArea).Right);
            // The HUD texts are centred at x 180, 400 and 620 in rows 10 to 59, and each must be
            // more than 10 columns wide.
            foreach (int x in new[] { 180, 400, 620 })
                Assert.True(Width(TestGame.Span(px, new Rectangle(x - 60, 10, 120, 50))) > 10);
        }

        [Fact]
        public void Job03_PlayerTurnsToFaceMouse()
        {
            using var g = new TestGame();
            g.StartRun();
            Mouse.SetPosition(600, 240);
            var px = g.Frames(1);
            // With the mouse straight to the right, (414, 254) lies inside the unrotated square.
            Assert.Equal(g.Tint("Player"), px[254 * 800 + 414]);

            // At 45 degrees the square's corner turns away from there, and its tip reaches further right.
            Mouse.SetPosition(600, 440);
            px = g.Frames(1);
            Assert.NotEqual(g.Tint("Player"), px[254 * 800 + 414]);
            Assert.Equal(g.Tint("Player"), px[240 * 800 + 419]);
        }

        [Fact]
        public void Job04_KeysMovePlayerDiagonalsSlowerAndKeepItInWindow()
        {
            using var g = new TestGame();
            g.StartRun();
            Mouse.SetPosition(799, 465);
            // Pixels moved per update, between two frames that both saw the keys held.
            Vector2 Speed()
            {
                var (from, start) = (Centre(g.Frames(1), g.Tint("Player")), g.Time.TotalGameTime);
                var to = Centre(g.Frames(5), g.Tint("Player"));
                return (to - from) / (float)((g.Time.TotalGameTime - start) / g.TargetElapsedTime);
            }

            TestGame.Key('d', true);
            // D alone moves the player 8 pixels per update to the right.
            Assert.Equal(new Vector2(8, 0), Speed(), new Tolerance());
            TestGame.Key('s', true);
            // With S held too, each axis moves 5.6, close to 8 / √2 ≈ 5.66 and within Tolerance's
            // half pixel.
            Assert.Equal(new Vector2(5.6f, 5.6f), Speed(), new Tolerance());
            // After 100 more frames the player has stopped 15 pixels in from the right and bottom
            // edges.
            Assert.Equal(new Vector2(785, 465), Centre(g.Frames(100), g.Tint("Player")));
        }

        [Fact]
        public void Job05_SalvoHasOneMoreBulletForEachWaveAfterTheFirst()
        {
            using var g = new TestGame();
            g.StartRun();
            // After two waves are killed, a salvo holds two bullets, or 200 pixels at 100 each.
            g.WaitForWave();
            g.KillWave();
            g.WaitForWave();
            g.KillWave();
            Mouse.SetPosition(700, 240);
            g.Frames(1);
            g.Fire();
            // The later bullets come with the game's own updates, 100 ms of game time apart, from no other thread:
            // none while no frame runs, then the second, and no third.
            Thread.Sleep(250);
            // No frame ran during the sleep, so only the first bullet exists.
            Assert.Equal(1, g.BulletCount);
            // Steps up to 40 frames, until the second bullet is drawn.
            for (int i = 0; i < 40 && BulletPixels(g.Pixels) < 200; i++)
                g.Frames(1);
            Assert.Equal(200, BulletPixels(g.Pixels));
            // Eight more frames still show two bullets, so no third one came.
            Assert.Equal(200, BulletPixels(g.Frames(8)));
        }

        [Fact]
        public void Job06_WavesFollowPausesWithMoreEnemiesAndTheirOwnColour()
        {
            using var g = new TestGame();
            g.StartRun();
            for (int wave = 1; wave <= 2; wave++)
            {
                var pause = g.Time.TotalGameTime;
                g.WaitForWave();
                // A pause lasts about 2.5 s of game time, accepted between 2.4 and 2.7.
                Assert.InRange((g.Time.TotalGameTime - pause).TotalSeconds, 2.4, 2.7);
                // The bottom-right pixel shows this wave's background.
                Assert.Equal(Backgrounds[wave], g.Pixels[479 * 800 + 799]);
                // Wave 1 needs one kill and wave 2 needs two.
                Assert.Equal(wave, g.KillWave());
            }
        }

        [Fact]
        public void Job07_BulletFromBehindKillsForHalfAsManyPointsMore()
        {
            using var g = new TestGame();
            g.StartRun();
            g.ToCorner();
            var enemy = g.WaitForWave();
            g.Fire();
            // It leaves over one edge and comes back round from the edge nearest the enemy, which it meets first.
            var c = enemy.ToVector2() + new Vector2(10);
            var (_, start, direction) = new[]
            {
                (c.X, new Vector2(806, c.Y), Vector2.UnitX),
                (800 - c.X, new Vector2(-16, c.Y), -Vector2.UnitX),
                (c.Y, new Vector2(c.X, 486), Vector2.UnitY),
                (480 - c.Y, new Vector2(c.X, -16), -Vector2.UnitY),
            }.MinBy(entry => entry.Item1);
            // true marks the bullet as the player's, the only kind that comes back round.
            g.AddBullet(start, direction, true);
            for (int i = 0; i < 100 && g.Enemy() != null; i++)
                g.Frames(1);
            Assert.Null(g.Enemy());

            float word = g.Content.Load<SpriteFont>("RalewaySmall").MeasureString("FROM BEHIND").X;
            // Span with except counts only text that is lit now and gone 25 frames later, which is
            // the popup word.
            Assert.InRange(Width(TestGame.Span(g.Frames(0), WindowArea, g.Frames(25))), word - 6, word);
            g.Die();
            // 165 is 110 points × 1.5: half as many points again as a plain kill.
            Assert.Equal("165", File.ReadAllText(g.HighscoreFile).Trim());
        }

        [Theory]
        [InlineData(false, "SOMEONE")]
        [InlineData(true, "YOU SHOT")]
        public void Job08_BulletEndsRunAndEndScreenSaysWhose(bool own, string headline)
        {
            using var g = new TestGame();
            g.StartRun();
            // An enemy's bullet resting on the player, or the player's own that leaves right and comes back from the left.
            g.AddBullet(new Vector2(400, 240), own ? Vector2.UnitX : Vector2.Zero, own);
            // Steps until (330, 390) shows the end screen's button in its default tint, or at most
            // 200 frames.
            for (int i = 0; i < 200 && g.Pixels[390 * 800 + 330] != g.Tint("ButtonDefault"); i++)
                g.Frames(1);

            float width = g.Content.Load<SpriteFont>("Righteous").MeasureString(headline).X;
            // Rows 170 to 229 hold the headline, whose width must be within 8 of the measured
            // string.
            Assert.InRange(Width(TestGame.Span(g.Pixels, new Rectangle(0, 170, 800, 60))), width - 8, width);
        }

        [Fact]
        public void Job09_RestartButtonBeginsNewRunFromScoreAndWaveZero()
        {
            using var g = new TestGame();
            g.StartRun();
            g.ToCorner();
            g.WaitForWave();
            g.Fire();
            g.KillWave();
            g.Die();
            var end = Screen<EndscreenUI>(g);
            // Press and release at (400, 370) on the restart button. The other arguments are
            // passed as 0, 0 and false.
            end.Update(TestGame.MouseAt(400, 370, true), g, 0, 0, false);
            end.Update(TestGame.MouseAt(400, 370, false), g, 0, 0, false);
            var px = g.Frames(25); // till the kill's popup has gone

            Assert.Equal(Backgrounds[0], px[5 * 800 + 5]);
            // The player is back in the middle, not where the last run ended.
            Assert.Equal(g.Tint("Player"), px[240 * 800 + 400]);
            // (785, 465) is where ToCorner left the player in the run that ended.
            Assert.NotEqual(g.Tint("Player"), px[465 * 800 + 785]);
            var font = g.Content.Load<SpriteFont>("RalewayRegular");
            // The HUD area centred at x 620 reads 0 and the one at x 180 reads 110, the one kill
            // of the run that ended.
            Assert.InRange(Width(TestGame.Span(px, new Rectangle(560, 38, 120, 22))), font.MeasureString("0").X - 6, font.MeasureString("0").X);
            Assert.InRange(Width(TestGame.Span(px, new Rectangle(120, 38, 120, 22))), font.MeasureString("110").X - 6, font.MeasureString("110").X);
        }

        [Fact]
        public void Job10_HighscoreIsReadAtStartAndWrittenAtGameOver()
        {
            using var g = new TestGame();
            Directory.CreateDirectory(Path.GetDirectoryName(g.HighscoreFile));
            // Written before the first frame, so the game reads it as it starts.
            File.WriteAllText(g.HighscoreFile, "4321\n");
            g.Frames(1);
            // With the file gone, the 4321 written at game over can only come from the value read
            // at start, which a zero-score run does not beat.
            File.Delete(g.HighscoreFile);
            g.Restart();
            g.Die();
            Assert.Equal("4321", File.ReadAllText(g.HighscoreFile).Trim());
        }

        [Fact]
        public void Job11_EscapeClosesGame()
        {
            using var g = new TestGame();
            g.Frames(2);
            int drawn = g.Drawn;
            // Keycode 27 is Escape.
            TestGame.Key(27, true);
            g.Frames(3);
            // No frame is drawn after Escape.
            Assert.Equal(drawn, g.Drawn);
        }

        /// <summary>Pixels of the player's bullets that have not come round yet: 100 (10×10) a bullet.</summary>
        static int BulletPixels(Color[] px) => Array.FindAll(px, c => c == PlayerBullet).Length;

        static Vector2 Centre(Color[] px, Color c)
        {
            // Only pixels between the colour's first and last occurrence are scanned. Its rows
            // come from those two indices divided by 800, and its columns from the remainders.
            int first = Array.IndexOf(px, c), last = Array.LastIndexOf(px, c), left = 800, right = 0;
            for (int i = first; i <= last; i++)
                if (px[i] == c)
                {
                    left = Math.Min(left, i % 800);
                    right = Math.Max(right, i % 800);
                }
            // For example, columns 385 to 414 give (385 + 414 + 1) / 2 = 400.
            return new Vector2((left + right + 1) / 2f, (first / 800 + last / 800 + 1) / 2f);
        }

        /// <summary>Half a pixel either way: the centre is read off whole pixels.</summary>
        class Tolerance : IEqualityComparer<Vector2>
        {
            public bool Equals(Vector2 a, Vector2 b) => Math.Abs(a.X - b.X) <= 0.5f && Math.Abs(a.Y - b.Y) <= 0.5f;
            /// <summary>
            /// A constant hash keeps hashing from separating vectors that Equals treats as equal.
            /// </summary>
            public int GetHashCode(Vector2 v) => 0;
        }
    }
}
