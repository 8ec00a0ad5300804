// Stand-in for the Xbox storage devices (Microsoft.Xna.Framework.Storage), which MonoGame does
// not ship. The one device is always connected; a container is a folder under the save root,
// which persists between runs: $DUALZONE_SAVE_DIR if set, else
// Environment.GetFolderPath(LocalApplicationData)/DualZone360 (~/.local/share/DualZone360).
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    /// <summary>
    /// The save root, always connected.
    /// </summary>
    public class StorageDevice
    {
        public bool IsConnected
        {
            get { return true; }
        }

        /// <summary>
        /// Opens the folder titleName under the save root, creating it if missing.
        /// </summary>
        public StorageContainer OpenContainer(string titleName)
        {
            string root = Environment.GetEnvironmentVariable("DUALZONE_SAVE_DIR") ??
                System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DualZone360");
            return new StorageContainer(Directory.CreateDirectory(System.IO.Path.Combine(root, titleName)).FullName);
        }
    }

    /// <summary>
    /// A folder the game reads and writes with System.IO.
    /// </summary>
    public class StorageContainer : IDisposable
    {
        /// <summary>
        /// The game passes this as the container name, so it is a folder name here.
        /// </summary>
        public static string TitleLocation
        {
            get { return "DualZone360"; }
        }

        public string Path { get; private set; }

        internal StorageContainer(string path)
        {
            Path = path;
        }

        public void Dispose()
        {
        }
    }
}
