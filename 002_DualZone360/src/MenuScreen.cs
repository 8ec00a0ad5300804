using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DualZone360
{
    /// <summary>
    /// Base class for screens that contain a menu of options. The user can
    /// move up and down to select an entry, or cancel to back out of the screen.
    /// The A and B prompts are drawn at the bottom; with the back button off,
    /// cancel does not leave the menu and no Back prompt is drawn.
    /// </summary>
    abstract class MenuScreen : GameScreen
    {
        #region Fields

        protected List<MenuEntry> menuEntries = new List<MenuEntry>();
        protected int selectedEntry = 0;
        protected string menuTitle;
        /// <summary>
        /// True when the title is not empty.
        /// </summary>
        protected bool m_bShowMenuTitle;
        protected bool m_bBackButtonEnabled = true;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the list of menu entries, so derived classes can add
        /// or change the menu contents.
        /// </summary>
        protected IList<MenuEntry> MenuEntries
        {
            get { return menuEntries; }
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public MenuScreen(string menuTitle)
        {
            this.menuTitle = menuTitle;
            m_bShowMenuTitle = (menuTitle != "");

            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        #endregion

        #region Handle Input

        /// <summary>
        /// Moves the selection with wrap-around, and selects or cancels. A menu may have no
        /// entries.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            if (menuEntries.Count > 0)
            {
                // Move to the previous menu entry?
                if (input.IsMenuUp(ControllingPlayer))
                {
                    ScreenManager.m_SoundBankInterface.PlayCue("Interface_OptionChange");
                    selectedEntry--;

                    if (selectedEntry < 0)
                        selectedEntry = menuEntries.Count - 1;
                }

                // Move to the next menu entry?
                if (input.IsMenuDown(ControllingPlayer))
                {
                    ScreenManager.m_SoundBankInterface.PlayCue("Interface_OptionChange");
                    selectedEntry++;

                    if (selectedEntry >= menuEntries.Count)
                        selectedEntry = 0;
                }
            }

            // The player who pressed is passed on to OnSelectEntry and OnCancel.
            PlayerIndex playerIndex;

            if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
            {
                if (menuEntries.Count > 0)
                {
                    OnSelectEntry(selectedEntry, playerIndex);
                }
            }
            else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                OnCancel(playerIndex);
            }
        }

        /// <summary>
        /// Handler for when the user has chosen a menu entry.
        /// </summary>
        protected virtual void OnSelectEntry(int entryIndex, PlayerIndex playerIndex)
        {
            menuEntries[entryIndex].OnSelectEntry(playerIndex);
        }

        /// <summary>
        /// Handler for when the user has cancelled the menu. It leaves the menu only while the
        /// back button is enabled.
        /// </summary>
        protected virtual void OnCancel(PlayerIndex playerIndex)
        {
            if (m_bBackButtonEnabled)
            {
                ExitScreen();
            }
        }

        /// <summary>
        /// Helper overload makes it easy to use OnCancel as a MenuEntry event handler.
        /// </summary>
        protected void OnCancel(object sender, PlayerIndexEventArgs e)
        {
            OnCancel(e.PlayerIndex);
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Updates the menu.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Update each nested MenuEntry object.
            for (int i = 0; i < menuEntries.Count; i++)
            {
                bool isSelected = IsActive && (i == selectedEntry);

                menuEntries[i].Update(this, isSelected, gameTime);
            }
        }

        /// <summary>
        /// Draws the menu: the entries sliding in with the transition, the title, then the
        /// button prompts.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

            Vector2 position = new Vector2(viewport.Width / 2 - 150, viewport.Height / 3 + 70);

            // Squaring the transition position eases the slide. Entries come in from the left and
            // leave to the right.
            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);

            if (ScreenState == ScreenState.TransitionOn)
                position.X -= transitionOffset * 256;
            else
                position.X += transitionOffset * 512;

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            // Draw each menu entry in turn.
            for (int i = 0; i < menuEntries.Count; i++)
            {
                MenuEntry menuEntry = menuEntries[i];

                bool isSelected = IsActive && (i == selectedEntry);

                menuEntry.Draw(this, position, isSelected, gameTime);

                position.Y += menuEntry.GetHeight(this);
            }

            // Draw the menu title, with a black shadow one pixel off.
            if (m_bShowMenuTitle)
            {
                // Above the picture that AwardsMenuScreen draws 190 px from the top.
                Vector2 titlePosition = new Vector2(viewport.Width / 2 - 50, viewport.Height / 6);
                Vector2 titleOrigin = font.MeasureString(menuTitle) / 2;
                Color titleColor = new Color((byte)255, (byte)255, (byte)255, TransitionAlpha);
                Color titleColorShadow = new Color((byte)0, (byte)0, (byte)0, TransitionAlpha);
                float titleScale = 1.25f;

                titlePosition.Y -= transitionOffset * 100;

                spriteBatch.DrawString(font, menuTitle, titlePosition, titleColorShadow, 0, titleOrigin - Vector2.One, titleScale, SpriteEffects.None, 0);
                spriteBatch.DrawString(font, menuTitle, titlePosition, titleColor, 0, titleOrigin, titleScale, SpriteEffects.None, 0);
            }

            spriteBatch.End();

            // If the screen is going away to die, it should transition off.
            if (IsExiting || IsActive)
            {
                DrawButtons(transitionOffset, spriteBatch, gameTime);
            }
        }

        /// <summary>
        /// Draws the A "Select" prompt at the bottom right (when there is something to select)
        /// and the B "Back" prompt at the bottom left (when the back button is enabled). They
        /// drop out of view with the transition.
        /// </summary>
        protected void DrawButtons(float transitionOffset, SpriteBatch spriteBatch, GameTime gameTime)
        {
            Rectangle safeArea = ScreenManager.GraphicsDevice.Viewport.TitleSafeArea;

            // The glyph scale pulses between 0.5 and 0.6, as on the other screens.
            float pulsate = (float)Math.Sin(gameTime.TotalGameTime.TotalSeconds * 6) + 1;
            float scale = 0.5f + pulsate * 0.05f;
            float positionY = safeArea.Bottom - 80.0f + transitionOffset * 100;

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            if (menuEntries.Count > 0)
            {
                DrawButton(spriteBatch, "'", "Select", new Vector2(safeArea.Right - 100, positionY), scale);
            }
            if (m_bBackButtonEnabled)
            {
                DrawButton(spriteBatch, ")", "Back", new Vector2(safeArea.Left + 100, positionY), scale);
            }

            spriteBatch.End();
        }

        /// <summary>
        /// Draws one button glyph centred on position, with its label 40 pixels below.
        /// </summary>
        void DrawButton(SpriteBatch spriteBatch, string glyph, string text, Vector2 position, float scale)
        {
            SpriteFont font = ScreenManager.Font;
            SpriteFont fontButtons = ScreenManager.FontButtons;
            Color color = new Color((byte)255, (byte)255, (byte)255, TransitionAlpha);
            Color colorShadow = new Color((byte)0, (byte)0, (byte)0, TransitionAlpha);

            Vector2 origin = fontButtons.MeasureString(glyph) / 2;
            spriteBatch.DrawString(fontButtons, glyph, position, color, 0, origin, scale, SpriteEffects.None, 0);

            origin = font.MeasureString(text) / 2;
            position.Y += 40.0f;
            spriteBatch.DrawString(font, text, position + Vector2.One, colorShadow, 0, origin, 0.75f, SpriteEffects.None, 0);
            spriteBatch.DrawString(font, text, position, color, 0, origin, 0.75f, SpriteEffects.None, 0);
        }

        #endregion
    }
}
