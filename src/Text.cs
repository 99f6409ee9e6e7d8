/*
 * Draws a string centred on a position, using either a stored default colour or a colour given per
 * call. Initalize must run first because drawing reads the font.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DSYS
{
    class Text
    {
        private SpriteFont font;

        public string content;
        public Vector2 position;
        private Color color;

        public void Initalize(SpriteFont font, string content, Vector2 position)
        {
            color = new Color(239, 235, 242);
            this.font = font;
            this.content = content;
            this.position = position;
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            Draw(spriteBatch, color);
        }

        public void Draw(SpriteBatch spriteBatch, Color color)
        {
            // A 100x20 string at (400, 25) is drawn with its top-left corner at (350, 15).
            spriteBatch.DrawString(font, content, new Vector2(position.X - font.MeasureString(content).X/2, position.Y - font.MeasureString(content).Y/2), color);
        }
    }
}
