// Stand-in for Xbox 360 pads, which can't be had here: SDL virtual game controllers attached
// in-process (after the Game constructor has started SDL); MonoGame reports each as a connected
// pad from the next frames. With DUALZONE_VIRTUAL_PADS=N (1-4) the GamerServicesComponent
// attaches N of them at start and drives pads One and Two from the keyboard every frame:
//   pad One: left stick W/A/S/D, right stick I/J/K/L, A = Z, B = X, X = Q, Back = Backspace,
//            Start = C
//   pad Two: left stick T/F/G/H, Start = V
// Tests drive pads directly with Attach, SetAxis, SetButton and Detach.
using System;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework.Input;

namespace DualZone360
{
    /// <summary>
    /// Virtual pads by pad number (0 = PlayerIndex.One). Axes: 0/1 left X/Y, 2/3 right X/Y
    /// (Y positive is down), 4/5 triggers. Buttons: 0 A, 1 B, 2 X, 3 Y, 4 Back, 5 Guide,
    /// 6 Start, 7/8 stick presses, 9/10 shoulders, 11-14 DPad up, down, left, right.
    /// </summary>
    public static class VirtualGamePads
    {
        const string SDL = "libSDL2-2.0.so.0";

        [DllImport(SDL)] static extern int SDL_JoystickAttachVirtual(int type, int naxes, int nbuttons, int nhats);
        [DllImport(SDL)] static extern int SDL_JoystickDetachVirtual(int deviceIndex);
        [DllImport(SDL)] static extern IntPtr SDL_JoystickOpen(int deviceIndex);
        [DllImport(SDL)] static extern void SDL_JoystickClose(IntPtr joystick);
        [DllImport(SDL)] static extern int SDL_JoystickInstanceID(IntPtr joystick);
        [DllImport(SDL)] static extern int SDL_JoystickGetDeviceInstanceID(int deviceIndex);
        [DllImport(SDL)] static extern int SDL_NumJoysticks();
        [DllImport(SDL)] static extern int SDL_JoystickSetVirtualAxis(IntPtr joystick, int axis, short value);
        [DllImport(SDL)] static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);

        static IntPtr[] m_Joysticks = new IntPtr[4];
        static bool[] m_bKeyboard = new bool[4];

        /// <summary>
        /// Attaches a pad and returns its number: the lowest free one, which is the slot
        /// MonoGame gives it when no real pad is plugged in.
        /// </summary>
        public static int Attach()
        {
            int pad = Array.IndexOf(m_Joysticks, IntPtr.Zero);
            m_Joysticks[pad] = SDL_JoystickOpen(SDL_JoystickAttachVirtual(1, 6, 15, 0));
            return pad;
        }

        public static void SetAxis(int pad, int axis, short value)
        {
            SDL_JoystickSetVirtualAxis(m_Joysticks[pad], axis, value);
        }

        public static void SetButton(int pad, int button, bool down)
        {
            SDL_JoystickSetVirtualButton(m_Joysticks[pad], button, (byte)(down ? 1 : 0));
        }

        /// <summary>
        /// Unplugs a pad; the keyboard no longer drives it, even once re-attached.
        /// </summary>
        public static void Detach(int pad)
        {
            int id = SDL_JoystickInstanceID(m_Joysticks[pad]);
            for (int i = 0; i < SDL_NumJoysticks(); i++)
            {
                if (SDL_JoystickGetDeviceInstanceID(i) == id)
                {
                    SDL_JoystickDetachVirtual(i);
                }
            }
            SDL_JoystickClose(m_Joysticks[pad]);
            m_Joysticks[pad] = IntPtr.Zero;
            m_bKeyboard[pad] = false;
        }

        /// <summary>
        /// Attaches the DUALZONE_VIRTUAL_PADS pads, driven by the keyboard.
        /// </summary>
        internal static void AttachFromEnvironment()
        {
            int count;
            int.TryParse(Environment.GetEnvironmentVariable("DUALZONE_VIRTUAL_PADS"), out count);
            for (int i = 0; i < Math.Min(count, 4); i++)
            {
                m_bKeyboard[Attach()] = true;
            }
        }

        internal static void UpdateFromKeyboard()
        {
            KeyboardState keys = Keyboard.GetState();
            if (m_bKeyboard[0])
            {
                SetAxis(0, 0, Axis(keys, Keys.A, Keys.D));
                SetAxis(0, 1, Axis(keys, Keys.W, Keys.S));
                SetAxis(0, 2, Axis(keys, Keys.J, Keys.L));
                SetAxis(0, 3, Axis(keys, Keys.I, Keys.K));
                SetButton(0, 0, keys.IsKeyDown(Keys.Z));
                SetButton(0, 1, keys.IsKeyDown(Keys.X));
                SetButton(0, 2, keys.IsKeyDown(Keys.Q));
                SetButton(0, 4, keys.IsKeyDown(Keys.Back));
                SetButton(0, 6, keys.IsKeyDown(Keys.C));
            }
            if (m_bKeyboard[1])
            {
                SetAxis(1, 0, Axis(keys, Keys.F, Keys.H));
                SetAxis(1, 1, Axis(keys, Keys.T, Keys.G));
                SetButton(1, 6, keys.IsKeyDown(Keys.V));
            }
        }

        static short Axis(KeyboardState keys, Keys negative, Keys positive)
        {
            return (short)((keys.IsKeyDown(negative) ? -short.MaxValue : 0) + (keys.IsKeyDown(positive) ? short.MaxValue : 0));
        }
    }
}
