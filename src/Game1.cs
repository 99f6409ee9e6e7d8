/*
 * Runs the whole game loop on MonoGame. The flags startScreen, playerIsAlive and endScreen select
 * which screen is updated and drawn. While the player is alive, Update moves the player, spawns
 * waves, fires queued salvo shots, moves bullets, and resolves hits and scoring. UpdateGameState
 * then switches to the end screen after a death and saves the highscore. Restart, called from the
 * start or end screen UI, resets the run and reads the gameTime field stored by Update. Waves
 * start 2.5 seconds after the previous wave is cleared, and each mouse salvo gains one extra
 * delayed bullet per wave.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace DSYS
{
    public class Game1 : Game
    {
        // Grunddefinitionen
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        Random random;
        GameTime gameTime;
        /// <summary>
        /// Points to a highscore.txt file under a DSYS folder in the user's personal folder; it
        /// holds the highscore as a single line.
        /// </summary>
        string highscoreFile;
        /// <summary>
        /// Used only by AddEnemy to keep spawn positions away from the right and bottom edges.
        /// </summary>
        float enemyScale = 0.5f;

        // Playerbezogene Variablen
        Player player;
        float playerMoveSpeed;
        /// <summary>
        /// Counts salvos fired; UpdateCollision compares it to multiplierSalve to detect the first
        /// hit of a new salvo.
        /// </summary>
        int salve;
        int multiplierSalve;
        /// <summary>
        /// Starts at 1 for each salvo and grows by 0.1 with every hit that salvo lands, scaling the
        /// points awarded.
        /// </summary>
        float currentMultiplier;
        /// <summary>
        /// Kills within the current salvo, passed to a kill popup capped at 5.
        /// </summary>
        int killsMultiplier;

        // Direction
        Vector2 playerDirection;

        // Bezogen auf die Steuerung
        KeyboardState currentKeyboardState;
        KeyboardState previousKeyboardState;
        GamePadState currentGamePadState;
        GamePadState previousGamePadState;
        MouseState currentMouseState;
        MouseState previousMouseState;

        // Anything enemy related
        Texture2D[] enemyTextures;
        List<Enemy> enemies;
        TimeSpan betweenWavesTime;
        /// <summary>
        /// Holds TimeSpan.MaxValue while a wave is in progress, so the between-waves check in
        /// UpdateEnemies cannot pass until the last enemy is removed.
        /// </summary>
        TimeSpan waveEndTime;
        /// <summary>
        /// Minimum gap between mouse-triggered salvos.
        /// </summary>
        TimeSpan bulletSpawnTime;
        TimeSpan previousBulletSpawnTime;

        // Anything Projectile
        Texture2D bulletTexture;
        List<Bullet> bullets;
        /// <summary>
        /// Due times of the delayed shots of the current salvo, drained by UpdatePlayer.
        /// </summary>
        List<TimeSpan> salvoBulletTimes;

        // Spielstand
        int score;
        int highscore;
        int enemiesKilled;
        int wave;



        // Game State
        bool playerIsAlive;
        bool endScreen;
        bool startScreen;

        // Who died
        bool shotYourself;

        //Fonts
        SpriteFont ralewaySmall;
        SpriteFont ralewayRegular;
        SpriteFont ralewayBold;
        SpriteFont righteous;

        // Buttons
        Texture2D buttonDefault;
        Texture2D buttonHover;
        Texture2D buttonPressed;

        // UIs
        EndscreenUI endScreenUI;
        StartscreenUI startScreenUI;
        IngameUI inGameUI;

        // Popups
        List<Popup> popups;

        // Background Colors
        Color[] backgroundColors;

        // Sounds
        SoundEffect bulletSound;
        SoundEffectInstance bulletSoundInstance;
        SoundEffect hitSound;
        SoundEffectInstance hitSoundInstance;
        SoundEffect deathSound;
        SoundEffectInstance deathSoundInstance;



        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            graphics.IsFullScreen = false;
        }

        protected override void Initialize()
        {
            // Play starts only through Restart, so the first frames show the start screen.
            playerIsAlive = false;
            endScreen = false;
            startScreen = true;

            wave = 0;

            random = new Random();

            // Mauscursor sichtbar machen
            IsMouseVisible = true;

            highscoreFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "DSYS", "highscore.txt");
            // The directory must exist before ReadHighscore and WriteHighscore open the file.
            Directory.CreateDirectory(Path.GetDirectoryName(highscoreFile));

            ReadHighscore();

            // Player
            player = new Player();
            playerMoveSpeed = 8f;
            salve = 0;

            // Gegner
            enemyTextures = new Texture2D[5];
            enemies = new List<Enemy>();
            waveEndTime = TimeSpan.Zero;
            betweenWavesTime = TimeSpan.FromSeconds(2.5f);

            // Projektile
            bullets = new List<Bullet>();
            salvoBulletTimes = new List<TimeSpan>();
            bulletSpawnTime = TimeSpan.FromSeconds(1);
            // With a zero previous spawn time, the first click can fire as soon as more than one
            // second of game time has passed.
            previousBulletSpawnTime = TimeSpan.Zero;

            // Screens
            endScreenUI = new EndscreenUI();
            startScreenUI = new StartscreenUI();
            inGameUI = new IngameUI();

            // Popups
            popups = new List<Popup>();

            // Backgrounds
            backgroundColors = new Color[5] { 
                new Color(17,56,89),
                new Color(21,22,89),
                new Color(89,47,26),
                new Color(89,74,8),
                new Color(12,89,84)
            };





            base.Initialize();
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);

            // Content laden (Fonts, Textures)
            ralewaySmall = Content.Load<SpriteFont>("RalewaySmall");
            ralewayRegular = Content.Load<SpriteFont>("RalewayRegular");
            ralewayBold = Content.Load<SpriteFont>("RalewayBold");
            righteous = Content.Load<SpriteFont>("Righteous");

            // UI
            // Buttons
            buttonDefault   = Content.Load<Texture2D>("ButtonDefault");
            buttonHover     = Content.Load<Texture2D>("ButtonHover");
            buttonPressed   = Content.Load<Texture2D>("ButtonPressed");


            // Get center of the titleSafeArea
            Vector2 centerOfViewPort = new Vector2(
                GraphicsDevice.Viewport.TitleSafeArea.X + GraphicsDevice.Viewport.TitleSafeArea.Width / 2,
                GraphicsDevice.Viewport.TitleSafeArea.Y + GraphicsDevice.Viewport.TitleSafeArea.Height/2
                );

            // Done here instead of in Initialize because the player texture and viewport are only
            // available after content loading starts.
            player.Initialize(Content.Load<Texture2D>("Player"), centerOfViewPort);


            // Enemies
            for (int i = 0; i < enemyTextures.Length; i++)
            {
                // Loads textures Enemy0 through Enemy4, in that order.
                enemyTextures[i] = Content.Load<Texture2D>("Enemy" + i);
            }


            // Projektiles
            bulletTexture = Content.Load<Texture2D>("Bullet");

            // Cursor
            Mouse.SetCursor(MouseCursor.FromTexture2D(Content.Load<Texture2D>("Crosshair2"), 10, 10));

            // UIs
            endScreenUI.Initalize(buttonDefault, buttonHover, buttonPressed, GraphicsDevice.Viewport.Width, GraphicsDevice.Viewport.Height, ralewayRegular, ralewayBold, righteous, score, highscore);
            startScreenUI.Initalize(buttonDefault, buttonHover, buttonPressed, GraphicsDevice.Viewport.Width, GraphicsDevice.Viewport.Height, ralewayRegular, ralewayBold, righteous, score, highscore);
            inGameUI.Initalize(buttonDefault, buttonHover, buttonPressed, GraphicsDevice.Viewport.Width, GraphicsDevice.Viewport.Height, ralewayRegular, ralewayBold, righteous, score, highscore);


            // Sounds
            bulletSound = Content.Load<SoundEffect>("BulletSound");
            bulletSoundInstance = bulletSound.CreateInstance();
            hitSound = Content.Load<SoundEffect>("Hit");
            hitSoundInstance = hitSound.CreateInstance();
            deathSound = Content.Load<SoundEffect>("Death");
            deathSoundInstance = deathSound.CreateInstance();

        }

        protected override void UnloadContent()
        {
            Content.Unload();
        }

        protected override void Update(GameTime gameTime)
        {
            // Stored so that Restart, which UI callbacks call without a GameTime, can read the
            // current total time.
            this.gameTime = gameTime;
            // Spiel beenden -> Button oder Knopf gedrückt
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed || Keyboard.GetState().IsKeyDown(Keys.Escape))
                Exit();
            // Speichering des Status vor dem Update
            previousGamePadState = currentGamePadState;
            // Previous states are copied before the new ones are read, so each pair always spans
            // exactly one frame.
            previousKeyboardState = currentKeyboardState;
            previousMouseState = currentMouseState;
            // Current State der Eingabegeräte holen
            currentKeyboardState = Keyboard.GetState();
            currentGamePadState = GamePad.GetState(PlayerIndex.One);
            currentMouseState = Mouse.GetState();

            // Updating

            if (playerIsAlive)
            {

                UpdatePlayer(gameTime);
                UpdateEnemies(gameTime);
                // Moves each bullet, then removes inactive ones. Decrementing i after a removal
                // re-checks the element that shifted into that slot.
                for (int i = 0; i < bullets.Count; i++)
                {
                    bullets[i].Update(gameTime);
                    if (bullets[i].Active == false)
                    {
                        bullets.Remove(bullets[i]);
                        i--;
                    }
                }
                // Runs after movement so hits are tested at this frame's positions.
                UpdateCollision(gameTime);
                // Ingame UI
                inGameUI.Update(score, highscore, wave);
            }
            // Runs after collisions so a death in this frame switches to the end screen before the
            // end screen UI is updated below.
            UpdateGameState();
            if (endScreen)
            {
                // Endscreen UI
                endScreenUI.Update(currentMouseState, this, score, highscore, shotYourself);
            }
            if (startScreen)
            {
                // Startscreen UI
                startScreenUI.Update(currentMouseState, this);
            }
            for (int i = 0; i < popups.Count; i++)
            {
                popups[i].Update();
                if (popups[i].active == false)
                {
                    popups.Remove(popups[i]);
                }
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Fuehrt alle Berechnungen im Bezug auf den Spieler durch. Wird im Spielupdate aufgerufen.
        /// </summary>
        /// <param name="gameTime">Spielzeit in Sekunden</param>
        private void UpdatePlayer(GameTime gameTime)
        {
            // Bildet einen Vektor zwischen der Maus und des Spielers, der angibt in welche Richtung der Spieler muss
            Vector2 direction = new Vector2(currentMouseState.X, currentMouseState.Y) - player.Position;
            direction.Normalize();

            // Bestimmen des Winkels, der zwischen den beiden Vektoren liegt
            player.Rotation = direction.X >= 0 ? (float)Math.Atan(direction.Y / direction.X) : (float)-Math.PI + (float)Math.Atan(direction.Y / direction.X);
            playerDirection = direction;
            // Bullet erstellen, wenn Schuss abgefeuert wurde
            if (currentMouseState.LeftButton == ButtonState.Pressed && gameTime.TotalGameTime - previousBulletSpawnTime > bulletSpawnTime)
            {
                // Erhoeht die Salve
                salve++;
                FireBullet(gameTime);
            }
            // Die weiteren Schuesse der Salven abfeuern, sobald ihre Zeit gekommen ist
            for (int i = salvoBulletTimes.Count - 1; i >= 0; i--)
            {
                if (gameTime.TotalGameTime >= salvoBulletTimes[i])
                {
                    salvoBulletTimes.RemoveAt(i);
                    AddBullet(player.Position, playerDirection, true);
                }
            }
            bool left   = currentKeyboardState.IsKeyDown(Keys.A) || currentGamePadState.DPad.Left == ButtonState.Pressed;
            bool right  = currentKeyboardState.IsKeyDown(Keys.D) || currentGamePadState.DPad.Right == ButtonState.Pressed;
            bool up     = currentKeyboardState.IsKeyDown(Keys.W) || currentGamePadState.DPad.Up == ButtonState.Pressed;
            bool down   = currentKeyboardState.IsKeyDown(Keys.S) || currentGamePadState.DPad.Down == ButtonState.Pressed;
            // Scaling each axis by 0.7 keeps diagonal speed close to straight speed: 8 × 0.7 = 5.6
            // per axis, a combined length of about 7.9.
            bool diagonal = (up && right) || (up && left) || (down && right) || (down && left);
            // Links, rechts, hoch, runter
            if (left)
                player.Position.X -= diagonal ? playerMoveSpeed * 0.7f: playerMoveSpeed;
            if (right)
                player.Position.X += diagonal ? playerMoveSpeed * 0.7f : playerMoveSpeed;
            if (up)
                player.Position.Y -= diagonal ? playerMoveSpeed * 0.7f : playerMoveSpeed;
            if (down)
                player.Position.Y += diagonal ? playerMoveSpeed * 0.7f : playerMoveSpeed;

            // Verhindern, dass der Spieler außerhalb des Spielbereichs fliegt
            player.Position.X = MathHelper.Clamp(player.Position.X, player.Width*player.Size * 0.5f, GraphicsDevice.Viewport.Width - player.Width*player.Size * 0.5f);
            player.Position.Y = MathHelper.Clamp(player.Position.Y, player.Height*player.Size * 0.5f, GraphicsDevice.Viewport.Height - player.Height*player.Size * 0.5f);
        }

        private void UpdateEnemies(GameTime gameTime)
        {
            // True once the between-waves delay has passed since waveEndTime. waveEndTime is then
            // set to MaxValue, which makes the difference negative until the wave is cleared.
            if (gameTime.TotalGameTime - waveEndTime > betweenWavesTime)
            {
                wave++;
                waveEndTime = TimeSpan.MaxValue;
                // Spawns min(wave, 5) enemies; for example, wave 3 spawns 3 and wave 7 spawns 5.
                for (int i = 0; i < wave && i < 5; i++)
                {
                    AddEnemy(gameTime);
                }
            }

            foreach (Enemy enemy in enemies)
            {
                enemy.Update(gameTime, player.Position, this);
            }

            
            // Iterates backwards so RemoveAt does not skip entries. Removing the last enemy
            // records the clear time, which starts the 2.5-second gap before the next wave.
            for (int i = enemies.Count -1; i >= 0; i--)
            {
                if (enemies[i].Active == false)
                {
                    enemies.RemoveAt(i);
                    if (enemies.Count == 0)
                    {
                        waveEndTime = gameTime.TotalGameTime;
                    }
                    
                }
            }
        }

        private void UpdateCollision(GameTime gameTime)
        {
            player.playerRectangle.X = (int)player.Position.X;
            player.playerRectangle.Y = (int)player.Position.Y;
            bullets.ForEach(bullet => {
                bullet.bulletRectangle.X = (int)bullet.Position.X;
                bullet.bulletRectangle.Y = (int)bullet.Position.Y;
                // player gets hit
                if (bullet.bulletRectangle.Intersects(player.playerRectangle) && bullet.canWrapAround == false)
                {
                    playerIsAlive = player.takeDamageAndIsAlive(10);
                    if (playerIsAlive == false)
                    {
                        // Records whose bullet caused the death so the end screen can choose its
                        // headline.
                        shotYourself = bullet.playerBullet;
                    }
                }
            });

            enemies.ForEach(enemy =>
            {
                enemy.enemyRectangle.X = (int)enemy.Position.X;
                enemy.enemyRectangle.Y = (int)enemy.Position.Y;

                bullets.ForEach(bullet => {
                    // The Active checks stop a spent bullet from hitting a second enemy, and stop
                    // a dead enemy from being hit again in the same frame.
                    if (bullet.playerBullet && bullet.Active && enemy.Active) {
                        bullet.bulletRectangle = new Rectangle((int)bullet.Position.X, (int)bullet.Position.Y, (int)(bullet.Width * bullet.Size), (int)(bullet.Height*bullet.Size));
                        // enemy gets hit
                        if (bullet.bulletRectangle.Intersects(enemy.enemyRectangle))
                        {
                            // reset multiplier with new salve
                            if (salve != multiplierSalve)
                            {
                                multiplierSalve = salve;
                                currentMultiplier = 1f;
                                killsMultiplier = 0;
                            }

                            int points;
                            enemy.LoseHealth(10, 1, out points);
                            // Hits from bullets that can no longer wrap earn 1.5 times the points.
                            // For example, a wrapped bullet making the killing hit at multiplier
                            // 1.1 scores 110 × 1.1 × 1.5 = 181.5, truncated to 181.
                            score += (int)(points * currentMultiplier * (bullet.canWrapAround ? 1 : 1.5));
                            if (score > highscore)
                            {
                                highscore = score;
                            }
                            if (enemy.Active == false)
                            {
                                deathSoundInstance.Play();
                                enemiesKilled++;
                                killsMultiplier++;
                                // A bullet that can no longer wrap adds a popup with 0; one that
                                // can still wrap adds a popup with the salvo's kill count, capped
                                // at 5.
                                if (bullet.canWrapAround == false)
                                {
                                    popups.Add(new Popup().Initalize(ralewaySmall, new Vector2(enemy.Position.X +enemy.Width*enemy.Size/2, enemy.Position.Y +enemy.Height*enemy.Size /2), 0));

                                } else
                                {
                                    popups.Add(new Popup().Initalize(ralewaySmall, new Vector2(enemy.Position.X +enemy.Width*enemy.Size/2, enemy.Position.Y +enemy.Height*enemy.Size /2), Math.Min(killsMultiplier, 5)));
                                }
                            }
                            else
                            {
                                hitSoundInstance.Play();
                            }
                            currentMultiplier += 0.1f;
                            bullet.Active = false;
                        }
                    }

                });
            });
        }
        private void UpdateGameState()
        {
            // Runs only during play. Setting endScreen makes it run once per death, and the start
            // screen blocks it before the first run.
            if (!playerIsAlive && !startScreen && !endScreen)
            {
                // ResetGame
                // Gegner löschen
                enemies = new List<Enemy>();
                bullets = new List<Bullet>();
                salvoBulletTimes.Clear();
                WriteHighscore();
                endScreen = true;

            }
        }

        /// <summary>
        /// Added an enemy at a random position in the world
        /// </summary>
        private void AddEnemy(GameTime gameTime)
        {
            Vector2 position = new Vector2(
                random.Next(0, (int)Math.Round(GraphicsDevice.Viewport.Width - enemyTextures[0].Width * enemyScale)), 
                random.Next(0, (int)Math.Round((GraphicsDevice.Viewport.Height - enemyTextures[0].Height * enemyScale)))
                );
            Enemy enemy = new Enemy();
            // Random.Next excludes its upper bound, so health ranges from 1 to wave × 5 - 1,
            // clamped to 50. For example, wave 1 gives 1 to 4 and wave 3 gives 1 to 14.
            enemy.Initialize(enemyTextures, position, gameTime, random, MathHelper.Clamp(random.Next(1, wave*5), 1, 50));
            enemies.Add(enemy);
        }

        /// <summary>
        /// Feuert eine Salve von Schuessen in Blickrichtung des Spielers ab.
        /// </summary>
        /// <param name="gameTime">Spielzeit</param>
        protected void FireBullet(GameTime gameTime)
        {
            // For example, at wave 3 a click fires one bullet now and queues two more at +100 and
            // +200 milliseconds; at wave 1 nothing is queued.
            previousBulletSpawnTime = gameTime.TotalGameTime;

            // Adds the first projectile of the salve
            AddBullet(player.Position, playerDirection, true);
            
            // One additional bullet for every wave after the first, 100 ms apart, added by UpdatePlayer on the game thread
            for (int i = 0; i < wave-1; i++)
            {
                salvoBulletTimes.Add(gameTime.TotalGameTime + TimeSpan.FromMilliseconds(100 * (i + 1)));
            }

            // Erhoeht die Salve
            salve++;
        }

        public void AddBullet(Vector2 position, Vector2 direction, bool playerBullet)
        {
            Bullet bullet = new Bullet();
            // playerBullet is passed as canWrapAround, so only player shots get a wrap.
            // Bullet.Initialize takes the viewport height before the width.
            bullet.Initialize(bulletTexture, position, direction, playerBullet, GraphicsDevice.Viewport.Height, GraphicsDevice.Viewport.Width, salve);
            bullets.Add(bullet);



            // SoundEffekt abspielen
            bulletSoundInstance.Play();
        }

        public void Restart()
        {
            score = 0;
            wave = 0;
            enemiesKilled = 0;
            player.Initialize(player.PlayerTexture, GraphicsDevice.Viewport.TitleSafeArea.Center.ToVector2());
            // Starting the cooldown now means a click held from the restart button waits one
            // second before firing.
            previousBulletSpawnTime = gameTime.TotalGameTime;
            // Setting the clear time to now makes the first wave spawn 2.5 seconds after the
            // restart.
            waveEndTime = gameTime.TotalGameTime;
            playerIsAlive = true;
            endScreen = false;
            startScreen = false;
        }

        /// <summary>
        /// Reads the highscore
        /// </summary>
        private void ReadHighscore()
        {
            try
            {
                using (StreamReader sr = File.OpenText(highscoreFile))
                {
                    // A missing file throws and is swallowed below; an unparsable line makes
                    // TryParse set highscore to 0.
                    int.TryParse(sr.ReadLine(), out highscore);
                }

            } catch
            {
                // if no highscore exists...
            }
        }
        private void WriteHighscore()
        {
            // File.CreateText overwrites any earlier file, so the file always holds only the
            // latest highscore.
            using (StreamWriter sw = File.CreateText(highscoreFile))
            {
                sw.WriteLine(highscore);
            }
        }

        protected override void Draw(GameTime gameTime)
        {
            // Cycles through the five colors by wave; for example, wave 7 uses index 2.
            GraphicsDevice.Clear(backgroundColors[wave % backgroundColors.Length]);

            spriteBatch.Begin();

            // Draw
            if (playerIsAlive)
            {
                // Draw order puts bullets below enemies, the player above both, and popups and the
                // in-game UI on top.
                for (int i = 0; i < bullets.Count; i++)
                {
                    bullets[i].Draw(spriteBatch);
                }
                for (int i = 0; i < enemies.Count; i++)
                {
                    enemies[i].Draw(spriteBatch);
                }
                player.Draw(spriteBatch);
                foreach(Popup popup in popups)
                {
                    popup.Draw(spriteBatch);
                }
                inGameUI.Draw(spriteBatch);
            } else if (endScreen == true)
            {
                endScreenUI.Draw(spriteBatch);
            }else if (startScreen == true)
            {
                startScreenUI.Draw(spriteBatch);
            }





            spriteBatch.End();

            base.Draw(gameTime);
        }
    }
}
