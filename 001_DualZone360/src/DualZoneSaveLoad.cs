using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Storage;

namespace DualZone360
{
    /// <summary>
    /// Stores a player's SaveGame as XML in "&lt;profile name&gt;.sav", inside the title container
    /// of that player's storage device.
    /// </summary>
    class DualZoneSaveLoad
    {
        public void LoadDualZoneData(PlayerData playerData)
        {
            // With no device, or a disconnected one, defaults are written into the current
            // m_SaveData and nothing is read.
            if(playerData.m_StorageDevice!=null && playerData.m_StorageDevice.IsConnected)
            {
                try
                {
                    // Open a storage container.
                    string filename = playerData.m_SaveData.m_Name + ".sav";
                    // The container is disposed when the block ends, also when reading throws.
                    using (StorageContainer container = playerData.m_StorageDevice.OpenContainer(StorageContainer.TitleLocation))
                    {
                        // Get the path of the save game.
                        string savePath = Path.Combine(container.Path, filename);

                        // Check to see whether the save exists.
                        if (File.Exists(savePath))
                        {
                            // Open the file; it is closed when the block ends.
                            using (FileStream stream = File.Open(savePath, FileMode.Open))
                            {
                                // Read the data from the file.
                                XmlSerializer serializer = new XmlSerializer(typeof(SaveGame));
                                // Replaces the whole SaveGame object rather than copying fields into it.
                                playerData.m_SaveData = (SaveGame)serializer.Deserialize(stream);
                            }
                        }
                        else
                        {
                            // No savegame, then init default
                            InitPlayerData(playerData);
                        }
                    }
                }
                catch
                {
                    // file does not exists... probably first time.. init default
                    InitPlayerData(playerData);
                }
            }
            else
                InitPlayerData(playerData);
        }

        public void SaveDualZoneData(PlayerData playerData)
        {
            if (playerData.m_StorageDevice != null && playerData.m_StorageDevice.IsConnected)
            {
                try
                {
                    // Open a storage container.
                    string filename = playerData.m_SaveData.m_Name + ".sav";
                    // Dispose the container when the block ends, to commit changes.
                    using (StorageContainer container = playerData.m_StorageDevice.OpenContainer(StorageContainer.TitleLocation))
                    {
                        // Get the path of the save game.
                        string savePath = Path.Combine(container.Path, filename);

                        // Open the file, creating it if necessary; it is closed when the block ends.
                        using (FileStream stream = File.Open(savePath, FileMode.Create))
                        {
                            // Convert the object to XML data and put it in the stream.
                            XmlSerializer serializer = new XmlSerializer(typeof(SaveGame));
                            serializer.Serialize(stream, playerData.m_SaveData);
                        }
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Resets progress fields in place. m_Name is not touched, so the profile name survives.
        /// m_SaveData must already exist.
        /// </summary>
        private void InitPlayerData(PlayerData playerData)
        {
            playerData.m_SaveData.m_iMaxLevel = 1;
            playerData.m_SaveData.m_iMaxLevelCoop = 1;

            playerData.m_SaveData.m_fMaxPanicSoloTime = 0;
            playerData.m_SaveData.m_fMaxPanicCoopTime = 0;
            playerData.m_SaveData.m_iMaxPanicSoloKills = 0;
            playerData.m_SaveData.m_iMaxPanicCoopKills = 0;

            // Both award lists always get exactly 50 slots, all set to 0.
            playerData.m_SaveData.m_aLevelAwards = new List<int>(50);
            for (int i = 0; i < 50; ++i)
            {
                playerData.m_SaveData.m_aLevelAwards.Add(0);
            }

            playerData.m_SaveData.m_aLevelCooperativeAwards = new List<int>(50);
            for (int i = 0; i < 50; ++i)
            {
                playerData.m_SaveData.m_aLevelCooperativeAwards.Add(0);
            }

            playerData.m_SaveData.m_iGameCompletedSoloAward = 0;
            playerData.m_SaveData.m_iGameCompletedCoopAward = 0;
            playerData.m_SaveData.m_iPanicKillsAward = 0;
            playerData.m_SaveData.m_iPanicTimeAward = 0;
        }
    }
}
