using System;
using Microsoft.Xna.Framework;

namespace DualZone360
{
    /// <summary>
    /// A screen is a single layer that has update and draw logic, and which
    /// can be combined with other layers to build up a complex menu system.
    /// It runs its own transition: it comes on, stays active, goes off and
    /// hides while a non-popup covers it, and an exiting screen removes itself
    /// from the ScreenManager once its transition has ended.
    /// </summary>
    public abstract class GameScreen
    {
        #region Fields

        float transitionPosition = 1;
        bool otherScreenHasFocus;

        #endregion

        #region Properties

        /// <summary>
        /// Popups leave the screens beneath them on; other screens cover them.
        /// </summary>
        public bool IsPopup { get; protected set; }

        /// <summary>
        /// How long the screen takes to transition on when it is activated.
        /// </summary>
        public TimeSpan TransitionOnTime { get; protected set; }

        /// <summary>
        /// How long the screen takes to transition off when it is deactivated.
        /// </summary>
        public TimeSpan TransitionOffTime { get; protected set; }

        /// <summary>
        /// Ranges from 0 (fully on, no transition) to 1 (fully off). New screens start at 1.
        /// </summary>
        public float TransitionPosition
        {
            get { return transitionPosition; }
        }

        /// <summary>
        /// Alpha of the current transition, from 255 (fully on) to 0 (fully off).
        /// </summary>
        public byte TransitionAlpha
        {
            get { return (byte)(255 - transitionPosition * 255); }
        }

        /// <summary>
        /// Gets the current screen transition state.
        /// </summary>
        public ScreenState ScreenState { get; private set; }

        /// <summary>
        /// Set by ExitScreen. The screen then transitions off for good and is removed, rather than
        /// just going hidden until it is uncovered.
        /// </summary>
        public bool IsExiting { get; protected internal set; }

        /// <summary>
        /// True while the screen is on or coming on and no other screen has the input focus.
        /// </summary>
        public bool IsActive
        {
            get
            {
                return !otherScreenHasFocus &&
                       (ScreenState == ScreenState.TransitionOn ||
                        ScreenState == ScreenState.Active);
            }
        }

        /// <summary>
        /// The manager this screen belongs to, set by ScreenManager.AddScreen.
        /// </summary>
        public ScreenManager ScreenManager { get; internal set; }

        /// <summary>
        /// The player whose input this screen takes, or null to take input from any player.
        /// </summary>
        public PlayerIndex? ControllingPlayer { get; internal set; }

        #endregion

        #region Initialization

        /// <summary>
        /// Load graphics content for the screen.
        /// </summary>
        public virtual void LoadContent() { }

        /// <summary>
        /// Unload content for the screen.
        /// </summary>
        public virtual void UnloadContent() { }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Runs the transition. Unlike HandleInput, this is called whatever the screen's state.
        /// </summary>
        public virtual void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                      bool coveredByOtherScreen)
        {
            this.otherScreenHasFocus = otherScreenHasFocus;

            if (IsExiting)
            {
                // The screen is going away for good: once the transition ends it is removed.
                ScreenState = ScreenState.TransitionOff;

                if (!UpdateTransition(gameTime, TransitionOffTime, 1))
                {
                    ScreenManager.RemoveScreen(this);
                }
            }
            else if (coveredByOtherScreen)
            {
                // Covered by another screen: transition off, then stay hidden.
                if (UpdateTransition(gameTime, TransitionOffTime, 1))
                    ScreenState = ScreenState.TransitionOff;
                else
                    ScreenState = ScreenState.Hidden;
            }
            else
            {
                // Otherwise the screen transitions on and becomes active.
                if (UpdateTransition(gameTime, TransitionOnTime, -1))
                    ScreenState = ScreenState.TransitionOn;
                else
                    ScreenState = ScreenState.Active;
            }
        }

        /// <summary>
        /// Moves the transition position one frame in the given direction. Returns false once it
        /// has reached its end (0 or 1). A zero time ends the transition at once.
        /// </summary>
        bool UpdateTransition(GameTime gameTime, TimeSpan time, int direction)
        {
            float transitionDelta = 1;

            if (time != TimeSpan.Zero)
                transitionDelta = (float)(gameTime.ElapsedGameTime.TotalMilliseconds /
                                          time.TotalMilliseconds);

            transitionPosition += transitionDelta * direction;

            if ((direction < 0 && transitionPosition <= 0) ||
                (direction > 0 && transitionPosition >= 1))
            {
                transitionPosition = MathHelper.Clamp(transitionPosition, 0, 1);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Lets the screen handle input. Only the topmost active screen gets it.
        /// </summary>
        public virtual void HandleInput(InputState input) { }

        /// <summary>
        /// This is called when the screen should draw itself.
        /// </summary>
        public virtual void Draw(GameTime gameTime) { }

        #endregion

        #region Public Methods

        /// <summary>
        /// Tells the screen to go away. It transitions off first, unless its TransitionOffTime is
        /// zero, in which case it is removed at once.
        /// </summary>
        public void ExitScreen()
        {
            if (TransitionOffTime == TimeSpan.Zero)
            {
                ScreenManager.RemoveScreen(this);
            }
            else
            {
                IsExiting = true;
            }
        }

        #endregion
    }
}
