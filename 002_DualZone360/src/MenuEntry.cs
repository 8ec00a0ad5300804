using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DualZone360
{
	/// <summary>
	/// Helper class represents a single entry in a MenuScreen. By default this
	/// just draws the entry text string, but it can be customized to display menu
	/// entries in different ways. This also provides an event that will be raised
	/// when the menu entry is selected.
	/// </summary>
	class MenuEntry
	{
		#region Properties

		/// <summary>
		/// Gets or sets the text of this menu entry.
		/// </summary>
		public string Text
		{
			get { return text; }
			set { text = value; }
		}
		string text;

		/// <summary>
		/// Ranges from 0 (deselected) to 1 (fully selected). It scales the pulse in Draw.
		/// </summary>
		float selectionFade;

		#endregion

		#region Events

		/// <summary>
		/// Event raised when the menu entry is selected.
		/// </summary>
		public event EventHandler<PlayerIndexEventArgs> Selected;

		/// <summary>
		/// Method for raising the Selected event.
		/// </summary>
		protected internal virtual void OnSelectEntry(PlayerIndex playerIndex)
		{
            if (Selected != null)
            {
                Selected(this, new PlayerIndexEventArgs(playerIndex));
            }
		}

		#endregion

		#region Initialization

		/// <summary>
		/// Constructs a new menu entry with the specified text.
		/// </summary>
		public MenuEntry(string text)
		{
			this.text = text;
		}

		#endregion

		#region Update and Draw

		/// <summary>
		/// Updates the menu entry.
		/// </summary>
		public virtual void Update(MenuScreen screen, bool isSelected, GameTime gameTime)
		{
			// When the menu selection changes, entries gradually fade between
			// their selected and deselected appearance, rather than instantly
			// popping to the new state.
			float fadeSpeed = (float)gameTime.ElapsedGameTime.TotalSeconds * 4;

			// At 4 per second a full fade takes 0.25 s. At 60 fps that is about 0.067 per frame,
			// clamped to 0..1.
			if (isSelected)
				selectionFade = Math.Min(selectionFade + fadeSpeed, 1);
			else
				selectionFade = Math.Max(selectionFade - fadeSpeed, 0);
		}


		/// <summary>
		/// Draws the menu entry. This can be overridden to customize the appearance.
		/// </summary>
		public virtual void Draw(MenuScreen screen, Vector2 position,
                                 bool isSelected, GameTime gameTime)
		{
			// Draw the selected entry in yellow, otherwise white.
			Color color = isSelected ? Color.Yellow : Color.White;

			// Pulsate the size of the selected menu entry.
            double time = gameTime.TotalGameTime.TotalSeconds;

            // Sin + 1 ranges from 0 to 2, so a fully selected entry's scale swings between 1.0 and
            // 1.1. The period is 2π/6, about 1.05 s.
            float pulsate = (float)Math.Sin(time * 6) + 1;

            float scale = 1 + pulsate * 0.05f * selectionFade;

			// Modify the alpha to fade text out during transitions.
			color = new Color(color.R, color.G, color.B, screen.TransitionAlpha);

			// Draw text, centered on the middle of each line.

			ScreenManager screenManager = screen.ScreenManager;
            SpriteBatch spriteBatch = screenManager.SpriteBatch;
            SpriteFont font = screenManager.Font;

			// Half the line height as origin centres the text vertically on position.Y. X stays
			// the left edge.
			Vector2 origin = new Vector2(0, font.LineSpacing / 2);
            
            // Black drop shadow. Subtracting one from the origin draws it about one pixel right
            // and down, and drawing it first keeps it behind the coloured text.
            Color backgroundColor = Color.Black;
            backgroundColor.A = screen.TransitionAlpha;
            spriteBatch.DrawString(font, text, position, backgroundColor, 0,
                                   origin - Vector2.One, scale, SpriteEffects.None, 0);

			spriteBatch.DrawString(font, text, position, color, 0,
                                   origin, scale, SpriteEffects.None, 0);
		}
        
        /// <summary>
		/// Queries how much space this menu entry requires.
		/// </summary>
		public virtual int GetHeight(MenuScreen screen)
		{
			// One font line, whatever the current pulse scale.
			return screen.ScreenManager.Font.LineSpacing;
		}

		#endregion
	}
}
