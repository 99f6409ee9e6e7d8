/*
 * Implements a clickable rectangular button. Initalize centres a 150x50 hit area on a point and
 * stores one texture per state. Update turns each frame's mouse state into None, Hover or Pressed
 * and reports a click. Draw picks the texture and label colour from that state. Update must run
 * each frame before Draw for the visuals to follow the mouse.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;

namespace DSYS
{
    class Button
    {
        private Rectangle rectangle;
        public enum State
        {
            None,
            Pressed,
            Hover
        }
        public State state;

        private Dictionary<State, Texture2D> textures;
        private Text content;

        public void Initalize(Vector2 position, Texture2D noneTexture, Texture2D hoverTexture, Texture2D pressedTexture, string content, SpriteFont font)
        {
            int width = 150;
            int height = 50;
            // Centres the box on the given position: (400, 300) gives a rectangle with its corner
            // at (325, 275) and size 150x50.
            rectangle = new Rectangle((int)position.X-width/2, (int)position.Y-height/2, width, height);

            textures = new Dictionary<State, Texture2D>() {
                { State.None, noneTexture},
                { State.Hover, hoverTexture },
                { State.Pressed, pressedTexture }
            };
            state = State.None;
            this.content = new Text();
            this.content.Initalize(font, content, position);
        }

        //returns, if a click happened
        public bool Update(MouseState mouseState)
        {
            // A click counts only on release inside the box after a Pressed frame. Pressing and
            // then moving outside resets the state to None, so that release reports no click.
            if(rectangle.Contains(mouseState.X, mouseState.Y)){
                if(mouseState.LeftButton == ButtonState.Pressed)
                {
                    state = State.Pressed;
                }else if(state == State.None || state == State.Hover)
                {
                    state = State.Hover;
                }else{
                    state = State.Hover;
                    return true;
                }
            }else
            {
                state = State.None;
            }

            return false;
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(textures[state], new Vector2(rectangle.X, rectangle.Y), Color.White);
            // The label is light on the idle texture and dark on the hover and pressed textures.
            content.Draw(spriteBatch, state==State.None?new Color(239, 235, 242):new Color(17, 56, 89));
        }
    }
}
