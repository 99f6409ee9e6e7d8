/*
 * Moves one projectile along a fixed direction each frame and marks it inactive once it has fully
 * left the viewport. A player shot is the exception: the first time it leaves, it is moved to the
 * opposite side instead. Game1 creates bullets through AddBullet, calls Update and removes
 * inactive ones, syncs bulletRectangle before collision tests, and calls Draw. canWrapAround and
 * playerBullet start equal, but only canWrapAround is cleared by the wrap. Draw and the collision
 * code both rely on that difference.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DSYS
{
    class Bullet
    {
        public Texture2D BulletTexture;
        public Vector2 Position;
        public bool Active;
        public int Width
        {
            get { return BulletTexture.Width; }
        }
        public int Height
        {
            get { return BulletTexture.Height; }
        }
        public float Size;

        /// <summary>
        /// Multiplied by bulletMoveSpeed each Update; Enemy and Game1 pass normalized vectors, so a
        /// bullet moves 6 pixels per frame.
        /// </summary>
        private Vector2 direction;
        public bool canWrapAround;

        public bool playerBullet;
        public Rectangle bulletRectangle;

        float bulletMoveSpeed = 6f; 

        int viewPortWidth;
        int viewPortHeight;

        public void Initialize(Texture2D texture, Vector2 position, Vector2 direction, bool canWrapAround, int vpHeight, int vpWidth, int salve)
        {
            BulletTexture = texture;
            Position = position;
            this.direction = direction;
            this.canWrapAround = canWrapAround;
            this.viewPortWidth = vpWidth;
            this.viewPortHeight = vpHeight;
            Size = 0.05f;
            Active = true;
            // Copied before any wrap happens, so it still marks a player shot after canWrapAround
            // has been cleared.
            playerBullet = canWrapAround;
            // Built from the top-left of Position and the scaled texture size; Game1 moves its X
            // and Y every frame before testing hits.
            bulletRectangle = new Rectangle((int)Position.X, (int)Position.Y, (int)(Width * Size), (int)(Height * Size));

        }

        public void Update(GameTime gameTime)
        {
            Position.X += direction.X * bulletMoveSpeed;
            Position.Y += direction.Y * bulletMoveSpeed;
            
            // Each bound sits a full scaled sprite size beyond the edge, so a bullet is only
            // treated as outside once it is completely off-screen.
            bool xOutsideLeft   = Position.X < (-Width * Size);
            bool xOutsideRight  = Position.X > (viewPortWidth + Width * Size);
            bool yOutsideUp     = Position.Y < (-Height * Size);
            bool yOutsideDown   = Position.Y > (viewPortHeight + Height * Size);
                
                
            if (xOutsideLeft || xOutsideRight || yOutsideUp || yOutsideDown)
            {
                // Game1 lets a bullet hurt the player only while canWrapAround is false, so a
                // player shot can hit its own shooter only after this single wrap.
                if (canWrapAround)
                {
                    Position = GetWraparoundPoint();
                    canWrapAround = false; // Do not let the bullet wrap around more than once
                }
                else
                    Active = false;
            }
        }

        private Vector2 GetWraparoundPoint()
        {
            float x = Position.X;
            float y = Position.Y;
            // Steps backwards along the flight path in units of ten times direction until the
            // point is inside the viewport minus a one-sprite margin.
            while (x < Width * Size || x > viewPortWidth - Width*Size || y < Height*Size || y > viewPortHeight - Height*Size)
            {
                x -= direction.X * 10f;
                y -= direction.Y * 10f;
            }
            do
            {
                x -= direction.X * 10f;
                y -= direction.Y * 10f;
            }
            while (!(x < Width * Size || x > viewPortWidth - Width * Size || y < Height * Size || y > viewPortHeight - Height * Size));

            return new Vector2(x, y);
        }

        /// <summary>
        /// Draws the projectile.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch)
        {
            Color drawColor;
            if (playerBullet) {
                // Player shots get one color before their wrap and another after it; enemy shots
                // always use a third color.
                drawColor = canWrapAround ? new Color(242, 218, 172) : new Color(242, 191, 39);
            } else 
                drawColor = new Color(207, 115, 217);
            spriteBatch.Draw(BulletTexture, Position, null, drawColor,
                0f, new Vector2(Width * 0.5f, Height * 0.5f), Size, SpriteEffects.None, 0f);
        }
    }
}
