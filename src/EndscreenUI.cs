/*
 * Builds the game-over screen: two alternative two-line headlines, labelled score and highscore
 * counters, and a restart button. The base UI class keeps these in its texts list and buttons
 * dictionary. Game1 calls Initalize once at load time. While the end screen is shown, Game1 calls
 * Update every frame to refresh the counters, record who fired the killing bullet, and trigger
 * Game1.Restart when the button reports a press. Draw then shows the headline pair chosen by that
 * stored flag before the base UI draws the texts and buttons.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Linq;

namespace DSYS
{
    class EndscreenUI : UI
    {
        // Headline
        Text headline11;
        Text headline12;
        Text headline21;
        Text headline22;
        bool shotYourself;

        public override void Initalize(Texture2D buttonTexture, Texture2D hoverTexture, Texture2D pressedTexture, int viewPortWidth, int viewPortHeight, SpriteFont font, SpriteFont boldFont, SpriteFont headlineFont, int score, int highscore)
        {
            base.Initalize(buttonTexture, hoverTexture, pressedTexture, viewPortWidth, viewPortHeight, font, boldFont, headlineFont, score, highscore);

            // Both headline pairs sit 40 pixels above and below the screen center; Draw shows only
            // one pair at a time, so they share positions.
            headline11 = new Text();
            headline11.Initalize(headlineFont, "YOU SHOT", new Vector2(viewPortWidth / 2, viewPortHeight / 2 - 40));
            headline12 = new Text();
            headline12.Initalize(headlineFont, "YOURSELF", new Vector2(viewPortWidth / 2, viewPortHeight / 2 + 40));

            headline21 = new Text();
            headline21.Initalize(headlineFont, "SOMEONE", new Vector2(viewPortWidth / 2, viewPortHeight / 2 - 40));
            headline22 = new Text();
            headline22.Initalize(headlineFont, "SHOT YOU", new Vector2(viewPortWidth / 2, viewPortHeight / 2 + 40));

            Text scoreText = new Text();
            // Score sits 140 pixels right of center and Highscore 140 pixels left, each label 24
            // pixels above its counter.
            scoreText.Initalize(boldFont, "Score", new Vector2(viewPortWidth / 2 + 140, viewPortHeight / 2 - 119));
            texts.Add(scoreText);
            Text scoreCounter = new Text();
            scoreCounter.Initalize(font, "" + score, new Vector2(viewPortWidth / 2 + 140, viewPortHeight / 2 - 95));
            texts.Add(scoreCounter);

            Text highscoreText = new Text();
            highscoreText.Initalize(boldFont, "Highscore", new Vector2(viewPortWidth / 2 - 140, viewPortHeight / 2 - 119));
            texts.Add(highscoreText);
            Text highscoreCounter = new Text();
            highscoreCounter.Initalize(font, "" + highscore, new Vector2(viewPortWidth / 2 - 140, viewPortHeight / 2 - 95));
            texts.Add(highscoreCounter);

            // Einen restart Button platzieren
            Button restartButton = new Button();
            restartButton.Initalize(new Vector2(viewPortWidth / 2, viewPortHeight / 2 + 130), buttonTexture, hoverTexture, pressedTexture, "Restart", font);
            // Update looks the button up again by this key, so the two strings must match.
            buttons.Add("restart", restartButton);

        }

        public void Update(MouseState mouseState, Game1 game, int score, int highscore, bool shotYourself)
        {
            // Update der ScoreAnzeige
            texts.ElementAt(1).content = "" + score;
            texts.ElementAt(3).content = "" + highscore;
            this.shotYourself = shotYourself;

            // A true result from the button's Update triggers Game1.Restart, which clears
            // endScreen, so this screen stops being updated from the next frame.
            if (buttons["restart"].Update(mouseState))
            {
                game.Restart();
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // Uses the value stored by the most recent Update, so Draw must follow at least one
            // Update to show the right headline.
            if (shotYourself)
            {
                headline11.Draw(spriteBatch);
                headline12.Draw(spriteBatch);
            } else
            {
                headline21.Draw(spriteBatch);
                headline22.Draw(spriteBatch);
            }
            base.Draw(spriteBatch);
        }
    }
}
