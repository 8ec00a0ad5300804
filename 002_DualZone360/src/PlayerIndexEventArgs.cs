/*
 * Event arguments carrying the gamepad index of the player who triggered a menu or popup event.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DualZone360
{
    class PlayerIndexEventArgs : EventArgs
    {
        private PlayerIndex playerIndex;
        public PlayerIndexEventArgs(PlayerIndex playerIndex)
        {
            this.playerIndex = playerIndex;
        }
        public PlayerIndex PlayerIndex
        {
            get { return playerIndex; }
        }
    }
}
