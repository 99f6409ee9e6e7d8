using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

// One game window at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DSYS.Tests
{
    /// <summary>
    /// The real game, stepped by the tests. It keeps the last GameTime and the pixels of the frame it drew
    /// last. HOME points at a new folder that holds a Documents folder, so the high score never touches the
    /// real home.
    /// </summary>
    class TestGame : Game1
    {
        public readonly string Home;
        public GameTime Time;
        public Color[] Pixels = new Color[800 * 480];
        public int Drawn;
        public Vector2 Player = new Vector2(400, 240);

        public TestGame()
        {
            Home = Directory.CreateTempSubdirectory().FullName;
            Directory.CreateDirectory(Path.Combine(Home, "Documents"));
            Environment.SetEnvironmentVariable("HOME", Home);
        }

        protected override void Initialize()
        {
            base.Initialize();
            // The same enemies in every run, none at a window edge that would cut off its popup.
            typeof(Game1).GetField("random", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(this, new Random(0));
        }

        public string HighscoreFile => Path.Combine(Home, "Documents", "DSYS", "highscore.txt");

        protected override void Update(GameTime gameTime)
        {
            // Away from the buttons and from the player in the middle, where the player's direction has no length.
            if (Time == null)
                Mouse.SetPosition(0, 0);
            Time = gameTime;
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
            GraphicsDevice.GetBackBufferData(Pixels);
            Drawn++;
        }

        public void Fire() => FireBullet(Time);

        /// <summary>How many bullets the game holds, drawn or not.</summary>
        public int BulletCount => ((System.Collections.ICollection)typeof(Game1).GetField("bullets", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(this)).Count;

        /// <summary>A first frame on the start screen, then a run begun as the OK button begins it.</summary>
        public void StartRun()
        {
            Frames(1);
            Restart();
        }

        public static MouseState MouseAt(int x, int y, bool down) =>
            new MouseState(x, y, 0, down ? ButtonState.Pressed : ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released);

        /// <summary>
        /// Runs n frames as Game.Run does: the platform reads the waiting SDL events (keys), then the game ticks.
        /// Run itself is not used: a second Run in one process crashes inside SDL's X11 code.
        /// </summary>
        public Color[] Frames(int n)
        {
            var platform = typeof(Game).GetField("Platform", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(this);
            var readEvents = platform.GetType().GetMethod("SdlRunLoop", BindingFlags.NonPublic | BindingFlags.Instance);
            for (int i = 0; i < n; i++)
            {
                readEvents.Invoke(platform, null);
                RunOneFrame();
            }
            return (Color[])Pixels.Clone();
        }

        /// <summary>The colour of a (single-colour) placeholder texture.</summary>
        public Color Tint(string texture)
        {
            var c = new Color[1];
            Content.Load<Texture2D>(texture).GetData(0, new Rectangle(0, 0, 1, 1), c, 0, 1);
            return c[0];
        }

        /// <summary>The top-left pixel of the first enemy drawn, in reading order.</summary>
        public Point? Enemy()
        {
            int i = Array.FindIndex(Pixels, IsEnemy);
            return i < 0 ? null : new Point(i % 800, i / 800);
        }

        Color[] enemyColours;

        bool IsEnemy(Color c) => (enemyColours ??= Enumerable.Range(0, 5).Select(i => Tint("Enemy" + i)).ToArray()).Contains(c);

        /// <summary>Steps until the next wave shows its first enemy.</summary>
        public Point WaitForWave()
        {
            for (int i = 0; i < 200; i++)
            {
                Frames(1);
                if (Enemy() is Point p)
                    return p;
            }
            throw new Exception("no wave began");
        }

        /// <summary>Kills each enemy with a resting player bullet on it; returns how many it took.</summary>
        public int KillWave()
        {
            int kills = 0;
            for (; kills < 10 && Enemy() is Point p; kills++)
            {
                AddBullet(p.ToVector2(), Vector2.Zero, true);
                Frames(2);
            }
            return kills;
        }

        /// <summary>An enemy's bullet on the player ends the run.</summary>
        public void Die()
        {
            AddBullet(Player, Vector2.Zero, false);
            Frames(2);
        }

        /// <summary>
        /// Moves the player into the bottom-right corner, where no enemy can be, and aims along the bottom edge:
        /// a salvo from there meets no enemy before it comes back round onto the player.
        /// </summary>
        public void ToCorner()
        {
            Key('d', true);
            Key('s', true);
            Frames(80);
            Key('d', false);
            Key('s', false);
            Mouse.SetPosition(799, 465);
            Frames(1);
            Player = new Vector2(785, 465);
        }

        /// <summary>Text: light and grey, unlike the sprites and bullets.</summary>
        static bool Lit(Color c) => Math.Min(c.R, Math.Min(c.G, c.B)) > 120 && Math.Max(c.R, Math.Max(c.G, c.B)) - Math.Min(c.R, Math.Min(c.G, c.B)) < 60;

        public static readonly Rectangle WindowArea = new Rectangle(0, 0, 800, 480);

        public static int Width((int Left, int Right) span) => span.Right - span.Left + 1;

        /// <summary>Left and right column of the light (text) pixels in r that are not lit in except.</summary>
        public static (int Left, int Right) Span(Color[] px, Rectangle r, Color[] except = null)
        {
            int left = int.MaxValue, right = -1;
            for (int y = r.Top; y < r.Bottom; y++)
                for (int x = r.Left; x < r.Right; x++)
                    if (Lit(px[y * 800 + x]) && (except == null || !Lit(except[y * 800 + x])))
                    {
                        left = Math.Min(left, x);
                        right = Math.Max(right, x);
                    }
            return (left, right);
        }

        [DllImport("libSDL2-2.0.so.0")]
        static extern int SDL_PushEvent(byte[] sdlEvent);

        /// <summary>Hands a key press or release (an SDL keycode) to the game's own event loop, as a keyboard does.</summary>
        public static void Key(int keycode, bool down)
        {
            var e = new byte[56];
            BitConverter.GetBytes(down ? 0x300 : 0x301).CopyTo(e, 0);
            e[12] = (byte)(down ? 1 : 0);
            BitConverter.GetBytes(keycode).CopyTo(e, 20);
            SDL_PushEvent(e);
        }
    }
}
