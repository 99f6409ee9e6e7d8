/*
 * Builds the in-game heads-up display: three centred title and value pairs, with highscore on the
 * left, wave in the middle and score on the right. It then refreshes their values. Initalize must
 * run before Update, because Update writes to texts by index and depends on the exact order of the
 * adds.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace DSYS
{
    class IngameUI : UI
    {
        public override void Initalize(Texture2D buttonTexture, Texture2D hoverTexture, Texture2D pressedTexture, int viewPortWidth, int viewPortHeight, SpriteFont font, SpriteFont boldFont, SpriteFont headlineFont, int score, int highscore)
        {
            base.Initalize(buttonTexture, hoverTexture, pressedTexture, viewPortWidth, viewPortHeight, font, boldFont, headlineFont, score, highscore);

            int height = 25;
            int textSize = 23;
            // Label pairs sit sideOffset pixels either side of the centre. With an 800-pixel
            // viewport that puts them at x 180, 400 and 620, with titles at y 25 and values 23
            // pixels lower.
            int sideOffset = 220;

            Text scoreText = new Text();
            scoreText.Initalize(boldFont, "Score", new Vector2(viewPortWidth / 2 + sideOffset, height));
            texts.Add(scoreText);
            Text scoreValue = new Text();
            scoreValue.Initalize(font, ""+score, new Vector2(viewPortWidth / 2 + sideOffset, height + textSize));
            texts.Add(scoreValue);

            Text highscoreText = new Text();
            highscoreText.Initalize(boldFont, "Highscore", new Vector2(viewPortWidth / 2 - sideOffset, height));
            texts.Add(highscoreText);
            Text highscoreValue = new Text();
            highscoreValue.Initalize(font, "" + highscore, new Vector2(viewPortWidth / 2 - sideOffset, height+textSize));
            texts.Add(highscoreValue);

            Text waveTitle = new Text();
            waveTitle.Initalize(boldFont, "Wave", new Vector2(viewPortWidth / 2, height));
            texts.Add(waveTitle);
            Text waveValue = new Text();
            waveValue.Initalize(font, "" + 0, new Vector2(viewPortWidth / 2, height+textSize));
            texts.Add(waveValue);
        }

        /// <summary>
        /// Indices 1, 3 and 5 are the value entries, each added right after its title.
        /// base.Initalize replaces the list with a new empty one first, so these indices hold after
        /// every Initalize call.
        /// </summary>
        public void Update(int score, int highscore, int wave)
        {
            texts[1].content = "" + score;
            texts[3].content = "" + highscore;
            texts[5].content = "" + wave;
        }
    }
}
