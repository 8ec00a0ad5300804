/*
 * Reads and writes a player's SaveGame as XML, in a file named after their gamertag inside the
 * title's storage container. Loading replaces PlayerData.m_SaveData with the file's contents. It
 * resets the data to first-play values instead when there is no connected device, no file, or any
 * error. Saving writes the current m_SaveData and overwrites any existing file.
 */
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;
using System.Xml.Serialization;
using System.IO;

namespace DualZone360
{
    class DualZoneSaveLoad
    {
        public DualZoneSaveLoad()
        {
        }

        public void LoadDualZoneData(PlayerData playerData)
        {
            if (playerData.m_StorageDevice != null &&
                playerData.m_StorageDevice.IsConnected)
            {
                try
                {
                    // The name comes from m_SaveData.m_Name, so that name must be set before
                    // loading; a name of Player gives Player.sav.
                    string filename = playerData.m_SaveData.m_Name + ".sav";
                 
                    using (StorageContainer container = playerData.m_StorageDevice.OpenContainer(StorageContainer.TitleLocation))
                    {
                        string filePath = Path.Combine(container.Path, filename);

                        if (File.Exists(filePath))
                        {
                            using (FileStream file = File.Open(filePath, FileMode.Open))
                            {
                                XmlSerializer serializer = new XmlSerializer(typeof(SaveGame));
                                // Replaces the whole object, so the name and every other field now
                                // come from the file.
                                playerData.m_SaveData = (SaveGame)serializer.Deserialize(file);
                            }
                        }
                        else
                        {
                            InitPlayerData(playerData);
                        }
                    }
                }
                catch
                {
                    // Any failure, including a malformed file, ends in the reset values instead of
                    // an exception reaching the caller.
                    InitPlayerData(playerData);
                }
            }
            else
            {
                InitPlayerData(playerData);
            }
        }

        public void SaveDualZoneData(PlayerData playerData)
        {
            if (playerData.m_StorageDevice != null &&
                playerData.m_StorageDevice.IsConnected)
            {
                // Any exception from opening or writing is caught here and not passed on to the
                // caller.
                try
                {
                    string filename = playerData.m_SaveData.m_Name + ".sav";
                 
                    using (StorageContainer container = playerData.m_StorageDevice.OpenContainer(StorageContainer.TitleLocation))
                    {
                        string filePath = Path.Combine(container.Path, filename);

                        // FileMode.Create truncates an existing file, so each save fully replaces
                        // the previous one.
                        using (FileStream file = File.Open(filePath, FileMode.Create))
                        {
                            XmlSerializer serializer = new XmlSerializer(typeof(SaveGame));
                            serializer.Serialize(file, playerData.m_SaveData);
                        }
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Resets fields on the existing m_SaveData in place and leaves m_Name as set, so
        /// m_SaveData must not be null. Levels start at 1, scores and awards at 0, and each award
        /// list gets 50 zeros.
        /// </summary>
        private void InitPlayerData(PlayerData playerData)
        {
            playerData.m_SaveData.m_iMaxLevel = 1;
            playerData.m_SaveData.m_iMaxLevelCoop = 1;

            playerData.m_SaveData.m_fMaxPanicSoloTime = 0.0f;
            playerData.m_SaveData.m_fMaxPanicCoopTime = 0.0f;
            playerData.m_SaveData.m_iMaxPanicSoloKills = 0;
            playerData.m_SaveData.m_iMaxPanicCoopKills = 0;
            playerData.m_SaveData.m_aLevelAwards = new System.Collections.Generic.List<int>(50);
            for (int i = 0; i < 50; i++)
            {
                playerData.m_SaveData.m_aLevelAwards.Add(0);
            }
            playerData.m_SaveData.m_aLevelCooperativeAwards = new System.Collections.Generic.List<int>(50);
            for (int i = 0; i < 50; i++)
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
