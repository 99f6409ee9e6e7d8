/*
 * Checks the rules that the jobs rest on, one at a time: when a button click counts, which bullets
 * come back round and how often, which sprite an enemy shows for its health, when an enemy fires,
 * and how kills in one salvo raise the multiplier. Button, Bullet and Enemy are built directly and
 * updated by hand, some with a GameTime made for the test. The salvo test instead plays the game
 * through TestGame and reads back its frames.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;
using static DSYS.Tests.TestGame;

namespace DSYS.Tests
{
    /// <summary>The rules the jobs rest on.</summary>
    public class RuleTests
    {
        [Fact]
        public void ButtonClicksOnReleaseAfterPressInsideOnly()
        {
            var button = new Button();
            // The textures and font are null, because only Update is exercised.
            button.Initalize(new Vector2(400, 300), null, null, null, "OK", null);
            bool Click(int x, bool down) => button.Update(TestGame.MouseAt(x, 300, down));

            // A release with no press before it is no click.
            Assert.False(Click(400, false));
            Assert.False(Click(400, true));
            // A release after a press clicks once, and a second release does not click again.
            Assert.True(Click(400, false));
            Assert.False(Click(400, false));
            // Pressed, dragged out and released back inside: no click.
            Assert.False(Click(400, true));
            Assert.False(Click(600, true));
            Assert.False(Click(400, false));
        }

        [Fact]
        public void OnlyThePlayersBulletComesBackRoundAndOnlyOnce()
        {
            using var g = new TestGame();
            g.Frames(1);
            var player = new Bullet();
            // Both bullets start 5 pixels from the right edge, moving right. Only the flag that
            // marks the player's bullet differs.
            player.Initialize(g.Content.Load<Texture2D>("Bullet"), new Vector2(795, 100), Vector2.UnitX, true, 480, 800, 0);
            var enemy = new Bullet();
            enemy.Initialize(g.Content.Load<Texture2D>("Bullet"), new Vector2(795, 100), Vector2.UnitX, false, 480, 800, 0);
            // Three updates carry both bullets past the right edge.
            for (int i = 0; i < 3; i++)
            {
                player.Update(g.Time);
                enemy.Update(g.Time);
            }
            Assert.False(enemy.Active);
            Assert.True(player.Active);
            // The player's bullet came back in at the left on the same row and cannot come round
            // again.
            Assert.False(player.canWrapAround);
            Assert.Equal(100, player.Position.Y);
            Assert.InRange(player.Position.X, 0, 10);

            // It then crosses the window and leaves for good beyond x 800.
            for (int i = 0; i < 200 && player.Active; i++)
                player.Update(g.Time);
            Assert.False(player.Active);
            Assert.True(player.Position.X > 800);
        }

        [Fact]
        public void EnemySpriteFollowsHealth()
        {
            using var g = new TestGame();
            g.Frames(1);
            var textures = Enumerable.Range(0, 5).Select(i => g.Content.Load<Texture2D>("Enemy" + i)).ToArray();
            using var batch = new SpriteBatch(g.GraphicsDevice);
            using var target = new RenderTarget2D(g.GraphicsDevice, 100, 100);
            var px = new Color[100 * 100];
            // Health maps to a sprite index: 1 and 10 to 0, 11 to 1, 30 to 2, 35 to 3, 50 to 4.
            foreach (var (health, sprite) in new[] { (1, 0), (10, 0), (11, 1), (30, 2), (35, 3), (50, 4) })
            {
                var enemy = new Enemy();
                enemy.Initialize(textures, new Vector2(50, 50), g.Time, new Random(), health);
                g.GraphicsDevice.SetRenderTarget(target);
                g.GraphicsDevice.Clear(Color.Black);
                batch.Begin();
                enemy.Draw(batch);
                batch.End();
                g.GraphicsDevice.SetRenderTarget(null);
                target.GetData(px);
                // (60, 60) lies inside the sprite drawn at (50, 50).
                Assert.Equal(g.Tint("Enemy" + sprite), px[60 * 100 + 60]);
            }
        }

        [Fact]
        public void EnemyFiresAtPlayerOnceItsIntervalIsOver()
        {
            using var g = new TestGame();
            g.StartRun();
            var enemy = new Enemy();
            enemy.Initialize(new[] { g.Content.Load<Texture2D>("Enemy0") }, new Vector2(700, 50), g.Time, new Random(), 10);
            // The firing interval falls between 1.5 and 5 seconds.
            Assert.InRange(enemy.bulletSpawnTime.TotalSeconds, 1.5, 5);

            var due = g.Time.TotalGameTime + enemy.bulletSpawnTime;
            // At exactly the due time the enemy does not fire, and 1 ms later it fires one bullet
            // of 100 pixels.
            enemy.Update(new GameTime(due, TimeSpan.Zero), new Vector2(400, 240), g);
            Assert.DoesNotContain(EnemyBullet, g.Frames(1));
            enemy.Update(new GameTime(due + TimeSpan.FromMilliseconds(1), TimeSpan.Zero), new Vector2(400, 240), g);
            Assert.Equal(100, Array.FindAll(g.Frames(1), c => c == EnemyBullet).Length);
        }

        static readonly Color EnemyBullet = new Color(207, 115, 217);

        [Fact]
        public void KillsInOneSalvoRaiseMultiplierAndPopupWord()
        {
            using var g = new TestGame();
            g.StartRun();
            g.ToCorner();
            g.WaitForWave();
            g.KillWave();
            g.WaitForWave();
            g.Fire();
            var font = g.Content.Load<SpriteFont>("RalewaySmall");
            foreach (var word in new[] { "SHOT", "DOUBLE" })
            {
                // A resting player bullet on the enemy's first drawn pixel kills it.
                g.AddBullet(g.Enemy().Value.ToVector2(), Vector2.Zero, true);
                var kill = g.Frames(2);
                // The first kill of the salvo shows SHOT and the second shows DOUBLE.
                Assert.InRange(Width(Span(kill, WindowArea, g.Frames(25))), font.MeasureString(word).X - 6, font.MeasureString(word).X);
            }
            // 110 points a kill (10 for the hit, 100 for the kill), × 1.0 and then × 1.1 within the salvo.
            g.Die();
            // 110 + 110 × 1.1 = 110 + 121 = 231.
            Assert.Equal("231", File.ReadAllText(g.HighscoreFile).Trim());
        }
    }
}
