/*
 * Holds a player sprite's position, rotation, health and scale, and draws it rotated about its
 * centre. Width and Height read the unscaled texture, so Initialize must set a texture before they
 * or Draw are used.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace DSYS
{
    class Player
    {
        public Rectangle playerRectangle;
        //Graphic
        public Texture2D PlayerTexture;

        public Vector2 Position;
        public float Rotation;
        //Boolean
        public bool Active;

        //Int
        public int Health;

        public float Size;
        public int Width
        {
            get { return PlayerTexture.Width; }
        }

        public int Height
        {
            get { return PlayerTexture.Height; }
        }

        public void Initialize(Texture2D texture, Vector2 position)
        {
            PlayerTexture = texture;
            Position = position;
            Active = true;

            Health = 10;

            Size = 0.15f;
            // The rectangle takes Position as its top-left corner and scales the texture size by
            // Size: a 200x100 texture gives 30x15.
            playerRectangle = new Rectangle((int)Position.X, (int)Position.Y, (int)Math.Round(Width * Size), (int)Math.Round(Height * Size));
        }

        /// <summary>
        /// Health is not clamped. From 10, damage 3 leaves 7 and returns true, while damage 12
        /// leaves -2 and returns false.
        /// </summary>
        public bool takeDamageAndIsAlive(int damage)
        {
            Health -= damage;

            if(Health <= 0)
            {
                return false;
            }
            return true;
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(PlayerTexture, Position, null, Color.White, 
                Rotation, new Vector2(Width * 0.5f, Height * 0.5f), Size, SpriteEffects.None, 0f);
        }
    }
}
