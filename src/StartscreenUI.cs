/*
 * Builds the start screen: a two-line headline above centre, a credit line in the bottom-right
 * corner, and one button below centre. Clicking that button restarts the game. Update polls the
 * button with the current mouse state each frame.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace DSYS
{
    class StartscreenUI : UI
    {
        public override void Initalize(Texture2D buttonTexture, Texture2D hoverTexture, Texture2D pressedTexture, int viewPortWidth, int viewPortHeight, SpriteFont font, SpriteFont boldFont, SpriteFont headlineFont, int score, int highscore)
        {
            base.Initalize(buttonTexture, hoverTexture, pressedTexture, viewPortWidth, viewPortHeight, font, boldFont, headlineFont, score, highscore);

            Text headline1 = new Text();
            headline1.Initalize(headlineFont, "Don't Shoot", new Vector2(viewPortWidth / 2, viewPortHeight / 2 - 110));
            texts.Add(headline1);
            Text headline2 = new Text();
            headline2.Initalize(headlineFont, "Yourself", new Vector2(viewPortWidth / 2, viewPortHeight / 2 - 30));
            texts.Add(headline2);

            string madeByString = "Made by Bratavan Ralletro";
            Text madeBy = new Text();
            // Text draws centred on its position. Placing it half its measured size in from the
            // right and bottom edges makes the string end exactly at the viewport corner.
            madeBy.Initalize(boldFont, madeByString, new Vector2(viewPortWidth - boldFont.MeasureString(madeByString).X / 2, viewPortHeight - boldFont.MeasureString(madeByString).Y / 2));
            texts.Add(madeBy);

            Button start = new Button();
            start.Initalize(new Vector2(viewPortWidth / 2, viewPortHeight / 2 + 90), buttonTexture, hoverTexture, pressedTexture, "OK", boldFont);
            // The key "start" is how Update finds this button again.
            buttons.Add("start", start);
        }

        public void Update(MouseState mouseState, Game1 game)
        {
            if (buttons["start"].Update(mouseState))
            {
                game.Restart();
            }
        }
    }
}
