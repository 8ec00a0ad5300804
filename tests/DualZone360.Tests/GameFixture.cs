using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using DualZone360;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace DualZone360.Tests
{
    /// <summary>
    /// The one DualZone game of the test run (MonoGame allows one Game per process). It lives on
    /// its own thread, which owns the GL context; tests hand work to that thread and step the
    /// game one frame at a time, pumping SDL's events first as the game's own loop does.
    /// </summary>
    public sealed class GameFixture : IDisposable
    {
        readonly BlockingCollection<Action> m_Work = new BlockingCollection<Action>();
        Thread m_Thread;
        readonly MethodInfo m_PumpEvents;
        readonly object m_Platform;

        public DualZone Game { get; private set; }
        public string SaveDir { get; } = Path.Combine(Path.GetTempPath(), "dualzone-tests-" + Environment.ProcessId);

        public GameFixture()
        {
            Environment.SetEnvironmentVariable("DUALZONE_SAVE_DIR", SaveDir);
            m_Thread = new Thread(() => { foreach (Action work in m_Work.GetConsumingEnumerable()) work(); });
            m_Thread.IsBackground = true;
            m_Thread.Start();
            Run(() => Game = new DualZone());
            m_Platform = typeof(Game).GetField("Platform", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Game);
            m_PumpEvents = m_Platform.GetType().GetMethod("SdlRunLoop", BindingFlags.NonPublic | BindingFlags.Instance);
            // Two virtual pads, One and Two, as the players' pads.
            Run(() => { VirtualGamePads.Attach(); VirtualGamePads.Attach(); });

            // The screens seen from the first frame until the main menu is up.
            while (!Run(() => IsAtMainMenu()))
            {
                Frames(1);
                string[] names = Run(() => ScreenNames());
                if (StartScreens.Count == 0 || !StartScreens[StartScreens.Count - 1].SequenceEqual(names))
                    StartScreens.Add(names);
                Assert.True(StartScreens.Count < 20 && Run(() => Game.Components.Count) > 0);
            }
        }

        public List<string[]> StartScreens { get; } = new List<string[]>();

        public GraphicsDeviceManager Graphics
        {
            get { return (GraphicsDeviceManager)Game.Services.GetService(typeof(IGraphicsDeviceService)); }
        }

        bool IsAtMainMenu()
        {
            GameScreen[] screens = Screens.GetScreens();
            return screens.Length == 2 && screens[1] is MainMenuScreen && screens[1].ScreenState == ScreenState.Active;
        }

        /// <summary>
        /// Brings up a new main menu the way the game itself does (a loading screen with the
        /// background and the main menu), with trial mode on and no saves.
        /// </summary>
        public void ToMainMenu()
        {
            Run(() =>
            {
                Guide.SimulateTrialMode = true;
                if (Directory.Exists(SaveDir))
                    Directory.Delete(SaveDir, true);
                LoadingScreen.Load(Screens, false, null, new BackgroundScreen(), new MainMenuScreen(Game, Graphics));
            });
            Until(() => IsAtMainMenu());
        }

        /// <summary>Steps until the topmost screen is a T and active.</summary>
        internal void WaitFor<T>() where T : GameScreen
        {
            Until(() => Screens.GetScreens().Last() is T top && top.ScreenState == ScreenState.Active);
        }

        /// <summary>
        /// From the main menu: Play and a game mode entry (0 Campaign, 1 Cooperative, 2 Panic,
        /// 3 Panic Cooperative), with pad Two pressing Start to join the cooperative ones; ends on
        /// Select Level, or in play for the panic modes.
        /// </summary>
        public void ToMode(int mode)
        {
            Press(0, 0);
            WaitFor<GameModeScreen>();
            for (int i = 0; i < mode; i++)
                Press(0, 12);
            Press(0, 0);
            if (mode % 2 == 1)
            {
                WaitFor<AskNewPlayerScreen>();
                Press(1, 6);
            }
            if (mode >= 2)
            {
                WaitFor<GameplayScreen>();
                return;
            }
            WaitFor<SelectLevelScreen>();
            Until(() => Entries(Top<SelectLevelScreen>()).Count > 0);
        }

        /// <summary>From the main menu into play at level 1 of a mode (see ToMode).</summary>
        public void StartPlay(int mode)
        {
            ToMode(mode);
            if (mode < 2)
            {
                Press(0, 0);
                AcceptBriefing();
            }
        }

        /// <summary>Accepts the start-of-level briefing, until play is on.</summary>
        public void AcceptBriefing()
        {
            WaitFor<StartLevelScreen>();
            Press(0, 0);
            WaitFor<GameplayScreen>();
        }

        /// <summary>
        /// A private field of the game's: the screens and GameMode keep the pieces of play
        /// private and offer no accessor.
        /// </summary>
        internal static T Field<T>(object owner, string name)
        {
            for (Type type = owner.GetType(); ; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
                if (field != null)
                    return (T)field.GetValue(owner);
            }
        }

        /// <summary>The GameMode of the game in play.</summary>
        internal GameMode Mode
        {
            get { return Field<GameMode>(Top<GameplayScreen>(), "m_GameMode"); }
        }

        /// <summary>Presses and releases a pad button (0 A, 1 B, 6 Start, 11-14 DPad).</summary>
        public void Press(int pad, int button)
        {
            Run(() => VirtualGamePads.SetButton(pad, button, true));
            Frames(2);
            Run(() => VirtualGamePads.SetButton(pad, button, false));
            Frames(2);
        }

        /// <summary>Sets a stick axis (0/1 left X/Y, 2/3 right X/Y; Y positive is down) from -1 to 1.</summary>
        public void Stick(int pad, int axis, float value)
        {
            Run(() => VirtualGamePads.SetAxis(pad, axis, (short)(value * short.MaxValue)));
        }

        internal static List<MenuEntry> Entries(MenuScreen screen)
        {
            return Field<List<MenuEntry>>(screen, "menuEntries");
        }

        public void Run(Action work)
        {
            Run<object>(() => { work(); return null; });
        }

        public T Run<T>(Func<T> work)
        {
            if (Thread.CurrentThread == m_Thread)
                return work();
            T result = default(T);
            ExceptionDispatchInfo error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                m_Work.Add(() =>
                {
                    try { result = work(); }
                    catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            error?.Throw();
            return result;
        }

        /// <summary>Steps the game n frames.</summary>
        public void Frames(int n)
        {
            Run(() =>
            {
                for (int i = 0; i < n; i++)
                {
                    m_PumpEvents.Invoke(m_Platform, null);
                    Game.RunOneFrame();
                }
            });
        }

        /// <summary>Steps the game until the condition holds (checked on the game thread).</summary>
        public void Until(Func<bool> condition, int maxFrames = 1200)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (Run(condition))
                    return;
                Frames(1);
            }
            Assert.Fail("condition not met in " + maxFrames + " frames; screens: " + string.Join(", ", Run(() => ScreenNames())));
        }

        public ScreenManager Screens
        {
            get { return Game.Components.OfType<ScreenManager>().First(); }
        }

        public string[] ScreenNames()
        {
            return Screens.GetScreens().Select(s => s.GetType().Name).ToArray();
        }

        internal T Top<T>() where T : GameScreen
        {
            return Run(() => Screens.GetScreens().OfType<T>().LastOrDefault());
        }

        public void Dispose()
        {
            m_Work.CompleteAdding();
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }
}
