using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DualZone360
{
    /// <summary>
    /// One line of menu text. Choosing it raises Selected with the index of the player who chose
    /// it.
    /// </summary>
    class MenuEntry
    {
        string text;
        float selectionFade;

        public string Text
        {
            get { return text; }
            set { text = value; }
        }

        public event EventHandler<PlayerIndexEventArgs> Selected;

        protected internal virtual void OnSelectEntry(PlayerIndex playerIndex)
        {
            // Raised only when at least one handler is attached.
            if (Selected != null)
                Selected(this, new PlayerIndexEventArgs(playerIndex));
        }

        public MenuEntry(string text)
        {
            this.text = text;
        }

        public virtual void Update(MenuScreen screen, bool isSelected, GameTime gameTime)
        {
            // When the menu selection changes, entries gradually fade between
            // their selected and deselected appearance, rather than instantly
            // popping to the new state.
            float fadeSpeed = (float)gameTime.ElapsedGameTime.TotalSeconds * 4;

            if (isSelected)
                selectionFade = Math.Min(selectionFade + fadeSpeed, 1);
            else
                selectionFade = Math.Max(selectionFade - fadeSpeed, 0);
        }

        public virtual void Draw(MenuScreen screen, Vector2 position,bool isSelected, GameTime gameTime)
        {
            // Draw the selected entry in yellow, otherwise white.
            Color color = isSelected ? Color.Yellow : Color.White;

            // Pulsate the size of the selected menu entry.
            double time = gameTime.TotalGameTime.TotalSeconds;

            // Sin + 1 runs from 0 to 2, so at full fade the scale swings between 1 and 1.1, with a
            // period of about 1.05 s.
            float pulsate = (float)Math.Sin(time * 6) + 1;

            float scale = 1 + pulsate * 0.05f * selectionFade;

            // Modify the alpha to fade text out during transitions.
            color = new Color(color.R, color.G, color.B, screen.TransitionAlpha);

            // Draw text, centered on the middle of each line.
            ScreenManager screenManager = screen.ScreenManager;
            SpriteBatch spriteBatch = screenManager.SpriteBatch;
            SpriteFont font = screenManager.Font;

            // Half the line height as origin centres the text vertically on position. The x value
            // is still the left edge.
            Vector2 origin = new Vector2(0, font.LineSpacing / 2);
            Color colorShadow = Color.Black;
            colorShadow.A = screen.TransitionAlpha;
            // Subtracting one from the origin shifts the shadow 1 px right and down. It is drawn
            // first so the coloured text covers it.
            spriteBatch.DrawString(font, text, position, colorShadow, 0,origin - Vector2.One, scale, SpriteEffects.None, 0);
            spriteBatch.DrawString(font, text, position, color, 0,origin, scale, SpriteEffects.None, 0);
        }

        public virtual int GetHeight(MenuScreen screen)
        {
            return screen.ScreenManager.Font.LineSpacing;
        }
    }
}
