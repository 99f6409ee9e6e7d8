/*
 * Base for screen layouts. Initalize creates empty button and text collections, which subclasses
 * fill after calling it. Draw renders every button and then every text. Draw needs Initalize to
 * have run, since both collections start out null.
 */
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace DSYS
{
    class UI
    {
        protected Dictionary<string, Button> buttons;
        protected List<Text> texts;

        public virtual void Initalize(Texture2D buttonTexture, Texture2D hoverTexture, Texture2D pressedTexture, int viewPortWidth, int viewPortHeight, SpriteFont font, SpriteFont boldFont, SpriteFont headlineFont, int score, int highscore)
        {
            buttons = new Dictionary<string, Button>();
            texts = new List<Text>();
        }

        public virtual void Draw(SpriteBatch spriteBatch)
        {
            // Buttons draw first, so texts in the list appear on top of them.
            foreach(KeyValuePair<string, Button> button in buttons)
            {
                button.Value.Draw(spriteBatch);
            }

            foreach (Text text in texts)
            {
                text.Draw(spriteBatch);
            }
        }
    }
}
