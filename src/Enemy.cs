/*
 * Represents one stationary enemy that periodically fires at the player and shows a different
 * texture for each 10 points of remaining health. Game1 spawns it through Initialize with the
 * current game time, calls Update each frame so it can queue shots through Game1.AddBullet,
 * applies hits through LoseHealth, and removes it once Active is false. Collision code keeps
 * enemyRectangle synced to Position.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DSYS
{
    class Enemy
    {
        public Texture2D[] EnemyTextures;
        public Vector2 Position;
        public bool Active;
        public int Health;
        public int Damage;
        public int Value;
        public int Width
        {
            get { return EnemyTextures[0].Width; }
        }
        public int Height
        {
            get { return EnemyTextures[0].Height; } 
        }
        public float Size;

        /// <summary>
        /// Each enemy gets its own firing interval, so enemies in one wave do not fire in lockstep.
        /// </summary>
        public TimeSpan bulletSpawnTime;
        public TimeSpan previousBulletSpawnTime;

        public Rectangle enemyRectangle;

        public void Initialize(Texture2D[] textures, Vector2 position, GameTime gameTime, Random random, int health = 10)
        {
            this.EnemyTextures = textures;
            Position = position;
            Active = true;
            Health = health;
            Damage = 10;
            Value = 100;
            Size = 0.15f;

            previousBulletSpawnTime = gameTime.TotalGameTime;
            // Random.Next excludes its upper bound, so the interval ranges from 1500 to 4999
            // milliseconds.
            bulletSpawnTime = TimeSpan.FromMilliseconds(random.Next(1500, 5000));
            Console.WriteLine(bulletSpawnTime.Seconds);

            enemyRectangle = new Rectangle((int)Position.X, (int)Position.Y, (int)(Width * Size), (int)(Height * Size));
        }

        /// <summary>
        /// Points scale with damage, plus Value on the killing hit. For example, damage 10 and
        /// multiplier 1 against 10 health yields 10 + 100 = 110 points and deactivates the enemy.
        /// </summary>
        public void LoseHealth(int damage, float multiplier, out int points)
        {
            points = 0;
            Health -= damage;
            points += (int)(damage * multiplier);

            if (Health <= 0)
            {
                points += (int)(Value * multiplier);
                Active = false;
            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            int texture = 0;
            // Draws only the texture whose index is ceil(Health / 10) - 1. For example, Health 25
            // visits i = 25, 15 and 5 and draws texture 2. Health at or below zero draws nothing.
            for (int i = Health; i > 0; i -= 10)
            {
                if (i <= 10)
                {
                    spriteBatch.Draw(EnemyTextures[texture], Position, null, Color.White,
                    0f, new Vector2(Width*Size, Height*Size), Size, SpriteEffects.None, 0f);
                }
                texture++;
            }
        }

        public void Update(GameTime gameTime, Vector2 playerPosition, Game1 game)
        {
            // fire bullets towards the player
            if (gameTime.TotalGameTime - previousBulletSpawnTime > bulletSpawnTime)
            {
                previousBulletSpawnTime = gameTime.TotalGameTime;

                Vector2 direction = playerPosition - Position;
                direction.Normalize();

                game.AddBullet(Position, direction, false);
            }
        }
    }
}
