/*
 * Shows a short floating word chosen by a numeric type. The word drifts upward and then marks
 * itself inactive so the owner can drop it. Initalize returns the instance itself, so creation and
 * setup fit in one expression.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;

namespace DSYS
{
    class Popup
    {
        Dictionary<int, string> words;
        Text text;
        int counter;
        public bool active;
        public Popup Initalize(SpriteFont font, Vector2 position, int type)
        {
            /*
                IDs for the various popups
                0: From Behind
                1: Shot
                2: Double
                3: Triple
                4: Quadruple
                5: Quintuple
            */
            words = new Dictionary<int, string>()
            {
                { 0, "FROM BEHIND" },
                { 1, "SHOT" },
                {2, "DOUBLE" },
                {3, "TRIPLE" },
                {4, "QUADRUPLE" },
                {5, "QUINTUPLE" }
            };
            text = new Text();
            // A type outside 0 to 5 makes the dictionary indexer throw KeyNotFoundException.
            text.Initalize(font, words[type], position);
            active = true;
            return this;
        }

        public void Update()
        {
            text.position = new Vector2(text.position.X, text.position.Y - 1);
            counter++;
            // counter starts at zero, so the popup moves up one pixel per call and goes inactive
            // on the 21st Update.
            if(counter > 20)
            {
                active = false;
            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            text.Draw(spriteBatch);
        }
    }
}
