#region Using Statements
using System;
using System.Diagnostics;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion

namespace DualZone360
{
	/// <summary>
	/// The screen manager is a component which manages one or more GameScreen
	/// instances. It maintains a stack of screens, calls their Update and Draw
	/// methods at the appropriate times, and automatically routes input to the
	/// topmost active screen.
	/// </summary>
	public class ScreenManager : DrawableGameComponent
	{
		// Graphics resources
		SpriteBatch spriteBatch;
		SpriteFont font;
		SpriteFont fontSmall;
		SpriteFont fontButtons;
		Texture2D blankTexture;
		bool isInitialized;
		bool traceEnabled;

		public SpriteBatch SpriteBatch { get { return spriteBatch; } }
		public SpriteFont Font { get { return font; } }
		public SpriteFont FontSmall { get { return fontSmall; } }
		public SpriteFont FontButtons { get { return fontButtons; } }
		public bool TraceEnabled { get { return traceEnabled; } set { traceEnabled = value; } }

		// AUDIO
		public AudioEngine         m_AudioEngine            = null;
		public SoundBank           m_SoundBankInterface     = null;
		public WaveBank            m_WaveBankInterface      = null;
		public SoundBank           m_SoundBankGameplay      = null;
		public WaveBank            m_WaveBankGameplay       = null;
		public Song                m_MenuSong               = null;
		public Song                m_GameplaySong           = null;		
		public Song                m_SelectedSong           = null;		
		public bool				   m_bSongStarted			= false;

		// PLAYER DATA
		private List<PlayerData> m_aPlayers;
		/// <summary>
		/// While true, sign-in events are ignored. Update clears it once more than four seconds of
		/// game time have passed with the Guide closed.
		/// </summary>
		private bool m_bWaitingForStart = true;

		// A stack of screens is maintained to keep track of which parts of the game are being
		// updated. The screens array is also used to process input and render the screens.
		List<GameScreen> screens = new List<GameScreen>();
		List<GameScreen> screensToUpdate = new List<GameScreen>();

		// Used to detect keypresses, etc.
		InputState input = new InputState();

		/// <summary>
		/// Constructs a new screen manager component.
		/// </summary>
		public ScreenManager(Game game) : base(game) 
		{
			this.m_bWaitingForStart = true;
		}

		/// <summary>
		/// Initializes the screen manager component.
		/// </summary>
		public override void Initialize()
		{
			base.Initialize();
			// base.Initialize runs LoadContent before this flag is set. Screens added earlier are
			// loaded once by the loop in LoadContent, not a second time by AddScreen.
			isInitialized = true;
		}

		/// <summary>
		/// Load your graphics content.
		/// </summary>
		protected override void LoadContent()
		{
			// Load content belonging to the screen manager.
			ContentManager content = Game.Content;

			spriteBatch = new SpriteBatch(GraphicsDevice);
			font = content.Load<SpriteFont>("Fonts\\FontGame");
			fontSmall = content.Load<SpriteFont>("Fonts\\FontGameSmall");
			fontButtons = content.Load<SpriteFont>("Images\\Buttons\\xboxControllerSpriteFont");
			blankTexture = content.Load<Texture2D>("blank");

			m_AudioEngine    = new AudioEngine("Content\\Audio\\DualZoneAudio.xgs");
			m_WaveBankInterface  = new WaveBank(m_AudioEngine,  "Content\\Audio\\Interface.xwb");
			m_SoundBankInterface = new SoundBank(m_AudioEngine, "Content\\Audio\\Interface.xsb");
			m_WaveBankGameplay   = new WaveBank(m_AudioEngine,   "Content\\Audio\\Gameplay.xwb");
			m_SoundBankGameplay  = new SoundBank(m_AudioEngine,  "Content\\Audio\\Gameplay.xsb");
			m_MenuSong			 = content.Load <Song>("Audio\\DualMenu");
			m_GameplaySong		 = content.Load <Song>("Audio\\Dual01");
			m_SelectedSong		 = null;
			m_bSongStarted		 = false;
			MediaPlayer.IsRepeating = true;

			// Tell each of the screens to load their content.
			foreach (GameScreen screen in screens)
			{
				screen.LoadContent();
			}

			// Populate our player data
			m_aPlayers = new List<PlayerData>(4);

			int i;
			PlayerData thePlayer;
			string sName;

			// List position must equal the PlayerIndex value. GetPlayerData, the sign-in handlers
			// and the GetDevice callbacks all index by it.
			for (i=0; i<4; ++i)
			{
				// Create the object.
				thePlayer = new PlayerData();

				// Set the default name
				sName = "Player " + (i + 1).ToString();
								
				// Set the default data
				thePlayer.m_Index	    = (PlayerIndex)i;
				thePlayer.m_SaveData    = new SaveGame(0);
				thePlayer.m_SaveData.m_Name = sName;
				thePlayer.m_Image       = Game.Content.Load<Texture2D>("Images\\unknown_player");
				thePlayer.FlushDynamicData();
				
				// Add the player to our list of players.
				m_aPlayers.Add(thePlayer);
			}
			
			// Event for sign in and out
			SignedInGamer.SignedIn  += new EventHandler<SignedInEventArgs>(SignedInGamer_SignedIn);
			// These are static events, so the handlers stay attached until UnloadContent removes
			// them.
			SignedInGamer.SignedOut += new EventHandler<SignedOutEventArgs>(SignedInGamer_SignedOut);
		}


		/// <summary>
		/// Unload your graphics content.
		/// </summary>
		protected override void UnloadContent()
		{
			// Tell each of the screens to unload their content.
			foreach (GameScreen screen in screens)
			{
				screen.UnloadContent();
			}

			// A new delegate still unsubscribes, because delegates compare equal when they share
			// target and method.
			SignedInGamer.SignedIn  -= new EventHandler<SignedInEventArgs>(SignedInGamer_SignedIn);
			SignedInGamer.SignedOut -= new EventHandler<SignedOutEventArgs>(SignedInGamer_SignedOut);
		}

		/// <summary>
		/// Called when a gamer signs in.
		/// </summary>
		public virtual void SignedInGamer_SignedIn(object sender, SignedInEventArgs e)
		{
			// During the start-up wait a sign-in does not reload the slot.
			if(m_bWaitingForStart == false)
			{
				// Get the player object.
				int iIndex = (int)e.Gamer.PlayerIndex;
				m_aPlayers[iIndex].m_Index = e.Gamer.PlayerIndex;
				// Clearing the flag lets LoadPlayerData open the storage selector again for this
				// new sign-in.
				m_aPlayers[iIndex].m_bStorageShown = false;
				m_aPlayers[iIndex].m_StorageDevice = null;

				SignedInGamer ourGamer = SignedInGamer.SignedInGamers[e.Gamer.PlayerIndex];
				if(ourGamer != null)
				{
					// Load the player's data.
					LoadPlayerData(m_aPlayers[iIndex]);
				}
				else
				{
					// Set the default data
					m_aPlayers[iIndex].FlushDynamicData();
					m_aPlayers[iIndex].m_SaveData           = new SaveGame(0);
					m_aPlayers[iIndex].m_SaveData.m_Name    = "Player " + (1 + iIndex).ToString();
					m_aPlayers[iIndex].m_Image              = Game.Content.Load<Texture2D>("Images\\unknown_player");
				}
			}
		}

		/// <summary>
		/// Called when a gamer signs out.
		/// </summary>
		public virtual void SignedInGamer_SignedOut(object sender, SignedOutEventArgs e)
		{
			// Get the player object.
			int 	iIndex 	= (int)e.Gamer.PlayerIndex;
			string	sName	= "Player " + (1 + (int)e.Gamer.PlayerIndex).ToString();

			// Set to true so no storage selector opens for a signed-out slot. The sign-in handler
			// clears it again.
			m_aPlayers[iIndex].m_bStorageShown = true;
			m_aPlayers[iIndex].m_StorageDevice = null;
			m_aPlayers[iIndex].m_Index         = e.Gamer.PlayerIndex;
			m_aPlayers[iIndex].m_SaveData      = new SaveGame(0);
			m_aPlayers[iIndex].m_SaveData.m_Name = sName;
			m_aPlayers[iIndex].m_Image = Game.Content.Load<Texture2D>("Images\\unknown_player");
			m_aPlayers[iIndex].FlushDynamicData();
		}

		/// <summary>
		/// The callback gets only the IAsyncResult, and the state object is just a label. So each
		/// slot has its own method, and that method fixes which player receives the device.
		/// </summary>
		void GetDeviceOne(IAsyncResult result)
		{
			GetDevice(m_aPlayers[0], result);
		}
		void GetDeviceTwo(IAsyncResult result)
		{
			GetDevice(m_aPlayers[1], result);
		}
		void GetDeviceThree(IAsyncResult result)
		{
			GetDevice(m_aPlayers[2], result);
		}
		void GetDeviceFour(IAsyncResult result)
		{
			GetDevice(m_aPlayers[3], result);
		}

		/// <summary>
		/// If the device is null or was unplugged while the selector was open, the player keeps the
		/// default save data set in LoadPlayerData.
		/// </summary>
		void GetDevice(PlayerData player, IAsyncResult result)
		{
			// Get the StorageDevice by calling EndShowStorageDeviceSelector.
			player.m_StorageDevice = Guide.EndShowStorageDeviceSelector(result);

			// Check whether the device is connected, as the player could have removed 
			// it while the device selector appeared.
			if ((player.m_StorageDevice != null) && (player.m_StorageDevice.IsConnected))
			{
				// Load The Player Data
				DualZoneSaveLoad DataLoader = new DualZoneSaveLoad();
				DataLoader.LoadDualZoneData(player);
			}
		}

		/// <summary>
		/// Resets the save data first, then fills in the gamertag and picture from the profile. The
		/// storage selector is shown at most once per sign-in, and only while the Guide is closed.
		/// If a device is already chosen and connected, the data is loaded straight from it.
		/// </summary>
		public void LoadPlayerData(PlayerData player)
		{
			// The default name
			string	sName	= "Player " + (1 + (int)player.m_Index).ToString();

			// Set the default data
			player.m_SaveData           = new SaveGame(0);
			player.FlushDynamicData();
			
			// Get our gamer pointer
			SignedInGamer signedInPlayer = SignedInGamer.SignedInGamers[player.m_Index];
			if(signedInPlayer != null)
			{
				player.m_SaveData.m_Name = signedInPlayer.Gamertag;
				GamerProfile profile     = signedInPlayer.GetProfile();
				
				player.m_Image		 = profile.GamerPicture;

				// Get the data from the storage device
				if(player.m_StorageDevice == null && 
				   player.m_bStorageShown == false &&
				   Guide.IsVisible == false)
				{
					Object state = "GetDevice for " + sName;
					AsyncCallback callback = null;
					if(((int)player.m_Index) == 0)
					{
						callback = new AsyncCallback(GetDeviceOne);
					} 
					else if (((int)player.m_Index) == 1)
					{
						callback = new AsyncCallback(GetDeviceTwo);
					}
					else if (((int)player.m_Index) == 2)
					{
						callback = new AsyncCallback(GetDeviceThree);
					}
					else if (((int)player.m_Index) == 3)
					{
						callback = new AsyncCallback(GetDeviceFour);
					}
					
					// If BeginShowStorageDeviceSelector throws, the flag stays false so a later
					// call can try again.
					try
					{
						Guide.BeginShowStorageDeviceSelector(player.m_Index, callback, state);
						// Set only after the call succeeds, so a thrown call does not block
						// retries.
						player.m_bStorageShown = true;
					}
					catch
					{
						player.m_bStorageShown = false;
					}
				}
				else if (player.m_StorageDevice != null && player.m_StorageDevice.IsConnected)
				{
					DualZoneSaveLoad DataLoader = new DualZoneSaveLoad();
					DataLoader.LoadDualZoneData(player);
				}
			}
			else
			{
				player.m_SaveData.m_Name = sName;
				player.m_Image = Game.Content.Load<Texture2D>("Images\\unknown_player");
			}
		}
		
		/// <summary>
		/// Allows each screen to run logic.
		/// </summary>
		public override void Update(GameTime gameTime)
		{
			if(m_bWaitingForStart)
			{
				if(!Guide.IsVisible)
				{
					if(gameTime.TotalGameTime.TotalSeconds > 4)
					{
						m_bWaitingForStart = false;
					}
				}
			}

			// Read the keyboard and gamepad.
			input.Update();

			// Make a copy of the master screen list, to avoid confusion if
			// the process of updating one screen adds or removes others.
			screensToUpdate.Clear();

			foreach (GameScreen screen in screens)
				screensToUpdate.Add(screen);

			// While the game window is inactive, no screen receives input.
			bool otherScreenHasFocus = !Game.IsActive;
			bool coveredByOtherScreen = false;

			// Loop as long as there are screens waiting to be updated.
			while (screensToUpdate.Count > 0)
			{
				// Pop the topmost screen off the waiting list.
				GameScreen screen = screensToUpdate[screensToUpdate.Count - 1];

				screensToUpdate.RemoveAt(screensToUpdate.Count - 1);

				// Update the screen.
				screen.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

				// Screens that are transitioning off or hidden neither take input nor cover the
				// screens below them.
				if (screen.ScreenState == ScreenState.TransitionOn ||
					screen.ScreenState == ScreenState.Active)
				{
					// If this is the first active screen we came across,
					// give it a chance to handle input.
					if (!otherScreenHasFocus)
					{
						screen.HandleInput(input);

						// Only the first visible screen from the top gets input in a frame.
						otherScreenHasFocus = true;
					}

					// If this is an active non-popup, inform any subsequent
					// screens that they are covered by it.
					if (!screen.IsPopup)
						coveredByOtherScreen = true;
				}
			}

			// Print debug trace?
			if (traceEnabled)
				TraceScreens();

			// Update & start song if need be.
			if ((m_bSongStarted == false) && (m_SelectedSong != null))
			{
				MediaPlayer.Play (m_SelectedSong);
				m_bSongStarted = true;
			}
			// The XACT engine must be updated every frame for the sound banks to play.
			m_AudioEngine.Update();
		}

		/// <summary>
		/// Prints a list of all the screens, for debugging.
		/// </summary>
		void TraceScreens()
		{
			List<string> screenNames = new List<string>();

			foreach (GameScreen screen in screens)
				screenNames.Add(screen.GetType().Name);

			Trace.WriteLine(string.Join(", ", screenNames.ToArray()));
		}


		/// <summary>
		/// Allows each screen to draw itself.
		/// </summary>
		public override void Draw(GameTime gameTime)
		{
			// Screens draw from bottom to top, so a screen added later appears on top.
			foreach (GameScreen screen in screens)
			{
				if (screen.ScreenState == ScreenState.Hidden)
					continue;

				screen.Draw(gameTime);
			}
		}

		/// <summary>
		/// Adds a new screen to the screen manager.
		/// </summary>
		public void AddScreen(GameScreen screen, PlayerIndex? controllingPlayer)
		{
			screen.ControllingPlayer = controllingPlayer;
			screen.ScreenManager = this;
			screen.IsExiting = false;

			// If we have a graphics device, tell the screen to load content.
			if (isInitialized)
			{
				screen.LoadContent();
			}

			screens.Add(screen);
		}

		/// <summary>
		/// Removes a screen from the screen manager. You should normally
		/// use GameScreen.ExitScreen instead of calling this directly, so
		/// the screen can gradually transition off rather than just being
		/// instantly removed.
		/// </summary>
		public void RemoveScreen(GameScreen screen)
		{
			// If we have a graphics device, tell the screen to unload content.
			if (isInitialized)
			{
				screen.UnloadContent();
			}

			screens.Remove(screen);
			// Also dropping it from the working copy stops a screen removed during Update from
			// being updated later in the same frame.
			screensToUpdate.Remove(screen);
		}

		/// <summary>
		/// Expose an array holding all the screens. We return a copy rather
		/// than the real master list, because screens should only ever be added
		/// or removed using the AddScreen and RemoveScreen methods.
		/// </summary>
		public GameScreen[] GetScreens()
		{
			return screens.ToArray();
		}

		/// <summary>
		/// Helper draws a translucent black fullscreen sprite, used for fading
		/// screens in and out, and for darkening the background behind popups.
		/// </summary>
		public void FadeBackBufferToBlack(int alpha)
		{
			Microsoft.Xna.Framework.Graphics.Viewport viewport = GraphicsDevice.Viewport;

			spriteBatch.Begin();
			// The (byte) cast wraps values outside 0–255, for example 256 becomes 0.
			spriteBatch.Draw(blankTexture,
							 new Rectangle(0, 0, viewport.Width, viewport.Height),
							 new Color(0, 0, 0, (byte)alpha));

			spriteBatch.End();
		}
		
		/// <summary>
		/// Returns the PlayerData object for a given player
		/// </summary>
		public PlayerData GetPlayerData(PlayerIndex PlayerIndex)
		{
			// Valid only after LoadContent has built the list, and only for indexes 0–3.
			int iIndex = (int) PlayerIndex;
			PlayerData ThePlayer = m_aPlayers[iIndex];
			return ThePlayer;
		}
	}
}
