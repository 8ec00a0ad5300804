// Stand-in for the Xbox LIVE gamer services (Microsoft.Xna.Framework.GamerServices), which
// MonoGame does not ship and no service answers here. Pad One's player is signed in from the
// start; the sign-in guide signs in the other connected pads at once and is never visible. The
// game stays a trial (unpaid) unless a test sets Guide.SimulateTrialMode. The storage selector
// answers at once, on the game thread, with a connected device.
using System;
using System.Threading.Tasks;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// Keeps the game for the gamer pictures, attaches the virtual pads that
    /// DUALZONE_VIRTUAL_PADS asks for and drives them from the keyboard.
    /// </summary>
    public class GamerServicesComponent : GameComponent
    {
        internal static Game m_Game;

        public GamerServicesComponent(Game game)
            : base(game)
        {
            m_Game = game;
        }

        public override void Initialize()
        {
            DualZone360.VirtualGamePads.AttachFromEnvironment();
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            DualZone360.VirtualGamePads.UpdateFromKeyboard();
            base.Update(gameTime);
        }
    }

    /// <summary>
    /// A profile, named after its pad.
    /// </summary>
    public abstract class Gamer
    {
        /// <summary>
        /// "Player N", N being the pad number; also the name of the save file.
        /// </summary>
        public string Gamertag { get; internal set; }

        public static SignedInGamerCollection SignedInGamers { get; } = new SignedInGamerCollection();
    }

    /// <summary>
    /// A profile signed in on a pad.
    /// </summary>
    public class SignedInGamer : Gamer
    {
        public PlayerIndex PlayerIndex { get; private set; }

        public static event EventHandler<SignedInEventArgs> SignedIn;

#pragma warning disable 67 // nobody signs out here
        public static event EventHandler<SignedOutEventArgs> SignedOut;
#pragma warning restore 67

        internal SignedInGamer(PlayerIndex playerIndex)
        {
            PlayerIndex = playerIndex;
            Gamertag = "Player " + ((int)playerIndex + 1);
        }

        public GamerProfile GetProfile()
        {
            return new GamerProfile();
        }

        internal static void OnSignedIn(SignedInGamer gamer)
        {
            if (SignedIn != null)
            {
                SignedIn(null, new SignedInEventArgs(gamer));
            }
        }
    }

    /// <summary>
    /// The signed-in profiles by pad; null for a pad with none.
    /// </summary>
    public class SignedInGamerCollection
    {
        internal SignedInGamer[] m_Gamers = { new SignedInGamer(PlayerIndex.One), null, null, null };

        public SignedInGamer this[PlayerIndex index]
        {
            get { return m_Gamers[(int)index]; }
        }

        public int Count
        {
            get { return Array.FindAll(m_Gamers, g => g != null).Length; }
        }
    }

    /// <summary>
    /// A profile's data: only the picture, a blank 64x64 texture.
    /// </summary>
    public class GamerProfile
    {
        static Texture2D m_Picture;

        public Texture2D GamerPicture
        {
            get
            {
                if (m_Picture == null)
                {
                    m_Picture = new Texture2D(GamerServicesComponent.m_Game.GraphicsDevice, 64, 64);
                    Color[] data = new Color[64 * 64];
                    Array.Fill(data, Color.White);
                    m_Picture.SetData(data);
                }
                return m_Picture;
            }
        }
    }

    public class SignedInEventArgs : EventArgs
    {
        public SignedInGamer Gamer { get; private set; }

        public SignedInEventArgs(SignedInGamer gamer)
        {
            Gamer = gamer;
        }
    }

    public class SignedOutEventArgs : EventArgs
    {
        public SignedInGamer Gamer { get; private set; }

        public SignedOutEventArgs(SignedInGamer gamer)
        {
            Gamer = gamer;
        }
    }

    /// <summary>
    /// The system guide: never on screen, every dialog answers at once.
    /// </summary>
    public static class Guide
    {
        /// <summary>
        /// True (unpaid trial) unless a test sets it false.
        /// </summary>
        public static bool SimulateTrialMode { get; set; } = true;

        public static bool IsTrialMode
        {
            get { return SimulateTrialMode; }
        }

        public static bool IsVisible
        {
            get { return false; }
        }

        /// <summary>
        /// Signs in a profile on every connected pad that has none and raises
        /// SignedInGamer.SignedIn for each, before returning.
        /// </summary>
        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
            SignedInGamer[] gamers = Gamer.SignedInGamers.m_Gamers;
            for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)
            {
                if (gamers[(int)i] == null && GamePad.GetState(i).IsConnected)
                {
                    gamers[(int)i] = new SignedInGamer(i);
                    SignedInGamer.OnSignedIn(gamers[(int)i]);
                }
            }
        }

        /// <summary>
        /// No marketplace here: the game stays a trial.
        /// </summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
        }

        /// <summary>
        /// Completes at once: the callback runs before this returns, on the calling thread.
        /// </summary>
        public static IAsyncResult BeginShowStorageDeviceSelector(PlayerIndex player, AsyncCallback callback, object state)
        {
            TaskCompletionSource<StorageDevice> selector = new TaskCompletionSource<StorageDevice>(state);
            selector.SetResult(new StorageDevice());
            callback(selector.Task);
            return selector.Task;
        }

        public static StorageDevice EndShowStorageDeviceSelector(IAsyncResult result)
        {
            return ((Task<StorageDevice>)result).Result;
        }
    }
}
