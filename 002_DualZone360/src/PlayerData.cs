/*
 * Keeps a player's persistent progress in the serializable SaveGame struct and per-session
 * Panic-mode counters in PlayerData. A saved record is raised whenever a session counter beats it.
 * AddSoloKill, AddCoopKill, UpdateSoloTime and UpdateCoopTime each remember the previous value,
 * advance the counter and update the matching maximum in m_SaveData. FlushDynamicData resets
 * counters, flags, vibration state and medal thresholds, and both constructors run it. IsCompleted
 * checks a level number against every entry of an award list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Storage;

namespace DualZone360
{
    /// <summary>
    /// The copy constructor builds new award lists so the copy does not share List instances with
    /// its source. Plain struct assignment would share them.
    /// </summary>
    [Serializable]
    public struct SaveGame
    {
        public string m_Name;
        public int m_iMaxLevel;
        public int m_iMaxLevelCoop;
        public float m_fMaxPanicSoloTime;
        public float m_fMaxPanicCoopTime;
        public int m_iMaxPanicSoloKills;
        public int m_iMaxPanicCoopKills;
        public List<int> m_aLevelAwards;
        public List<int> m_aLevelCooperativeAwards;
        public int m_iGameCompletedSoloAward;
        public int m_iGameCompletedCoopAward;
        public int m_iPanicKillsAward;
        public int m_iPanicTimeAward;
        public SaveGame(SaveGame save)
        {
            m_Name = save.m_Name;
            m_iMaxLevel = save.m_iMaxLevel;
            m_iMaxLevelCoop = save.m_iMaxLevelCoop;
            m_fMaxPanicSoloTime = save.m_fMaxPanicSoloTime;
            m_fMaxPanicCoopTime = save.m_fMaxPanicCoopTime;
            m_iMaxPanicSoloKills = save.m_iMaxPanicSoloKills;
            m_iMaxPanicCoopKills = save.m_iMaxPanicCoopKills;
            // Capacity 50 only preallocates. A null source list produces an empty list.
            m_aLevelAwards = new List<int>(50); 
            if(save.m_aLevelAwards != null)
            {
                for (int i = 0; i < save.m_aLevelAwards.Count; i++)
                {
                    m_aLevelAwards.Add(save.m_aLevelAwards[i]);
                }
            }

            m_aLevelCooperativeAwards = new List<int>(50);
            if (save.m_aLevelCooperativeAwards != null)
            {
                for (int i = 0; i < save.m_aLevelCooperativeAwards.Count; i++)
                {
                    m_aLevelCooperativeAwards.Add(save.m_aLevelCooperativeAwards[i]);
                }
            }

            m_iGameCompletedSoloAward = save.m_iGameCompletedSoloAward;
            m_iGameCompletedCoopAward = save.m_iGameCompletedCoopAward;

            m_iPanicKillsAward = save.m_iPanicKillsAward;
            m_iPanicTimeAward = save.m_iPanicTimeAward;
        }
    }
    
    class PlayerData
    {
        /// <summary>
        /// Because this is a struct field, the Add and Update methods below change the record in
        /// place.
        /// </summary>
        public SaveGame m_SaveData;
        public Boolean m_bYetSaved;
        public Boolean m_bNewLevelAward;
        
        public Single   m_fPanicSoloTime;
        public Single   m_fPanicCoopTime;
        /// <summary>
        /// Shared by the solo and coop time updates. It holds the value from before the latest
        /// update.
        /// </summary>
        public Single   m_fPreviousTime;
        public int      m_iPanicSoloKills;
        public int      m_iPanicCoopKills;
        public int      m_iPreviousKills;

        public StorageDevice m_StorageDevice;
        public PlayerIndex m_Index;
        public Texture2D m_Image;

        public Boolean m_bVibrateLeft;
        public Single  m_fVibrationLeftTime;
        public Boolean m_bVibrateRight;
        public Single  m_fVibrationRightTime;

        // An array of medals that can be won for the players
        public float m_fAwardTimeGold;
        public float m_fAwardTimeSilver;
        public float m_fAwardTimeBronze;
        public int m_iAwardKillsGold;
        public int m_iAwardKillsSilver;
        public int m_iAwardKillsBronze;

        public PlayerData()
        {
            // new SaveGame() leaves both award lists null, so they must be filled before
            // IsCompleted is called.
            m_SaveData = new SaveGame();
            m_Index = PlayerIndex.One;
            m_Image = null;
            m_StorageDevice = null;     
            FlushDynamicData();
        }

        public PlayerData(PlayerData playerdata)
        {
            // Runs first so the medal thresholds, previous-value fields and vibration state start
            // from reset values. The assignments after it set the remaining fields.
            FlushDynamicData();

            // Going through the SaveGame copy constructor gives new award lists. The image and
            // storage device below are shared references.
            m_SaveData = new SaveGame(playerdata.m_SaveData);
            m_bYetSaved = playerdata.m_bYetSaved;
            m_bNewLevelAward = playerdata.m_bNewLevelAward;
            m_Index = playerdata.m_Index;
            m_Image = playerdata.m_Image;
            m_StorageDevice = playerdata.m_StorageDevice;

            m_iPanicSoloKills = playerdata.m_iPanicSoloKills;
            m_iPanicCoopKills = playerdata.m_iPanicCoopKills;
            m_fPanicSoloTime = playerdata.m_fPanicSoloTime;
            m_fPanicCoopTime = playerdata.m_fPanicCoopTime;
        }

        // Reseting dynamic values.
        public void FlushDynamicData()
        {
            // Panic Medals values
            m_fAwardTimeBronze = 100;
            m_fAwardTimeSilver = 200;
            m_fAwardTimeGold = 300;
            m_iAwardKillsBronze = 100;
            m_iAwardKillsSilver = 200;
            m_iAwardKillsGold = 300;
            
            m_bYetSaved = false;
            m_bNewLevelAward = false;

            m_fPanicSoloTime = 0;
            m_fPanicCoopTime = 0;
            m_fPreviousTime = 0;
            m_iPanicSoloKills = 0;
            m_iPanicCoopKills = 0;
            m_iPreviousKills = 0;

            m_bVibrateLeft = false;
            m_bVibrateRight = false;
            m_fVibrationRightTime = 0;
            m_fVibrationLeftTime = 0;
        }

        public Boolean IsCompleted(EGameMode gameMode, int iLevel)
        {
            List<int> aList;
            Boolean bCompleted = true;
            int j = 0;

            // Any mode other than EGM_SOLO reads the cooperative list.
            aList = (gameMode == EGameMode.EGM_SOLO)?m_SaveData.m_aLevelAwards : m_SaveData.m_aLevelCooperativeAwards;

            // Returns true only if every entry is at least iLevel and stops at the first smaller
            // one. An empty list gives true. Example: entries [2, 3, 1] with iLevel 2 stop at
            // index 2 and return false.
            while (bCompleted && j < aList.Count)
            {
                if (aList[j] >= iLevel)
                {
                    j++;
                }
                else
                {
                    bCompleted = false;
                }
            }

            return bCompleted;
        }

        public void AddSoloKill()
        {
            // Panic Solo mode
            m_iPreviousKills = m_iPanicSoloKills;
            // Example: from 4 kills with a record of 4, previous becomes 4, the counter 5 and the
            // record 5.
            m_iPanicSoloKills++;
            if (m_iPanicSoloKills > m_SaveData.m_iMaxPanicSoloKills)
            {
                m_SaveData.m_iMaxPanicSoloKills = m_iPanicSoloKills;
            }
        }

        public void AddCoopKill()
        {
            // Panic Coop mode
            m_iPreviousKills = m_iPanicCoopKills;
            m_iPanicCoopKills++;
            if (m_iPanicCoopKills > m_SaveData.m_iMaxPanicCoopKills)
            {
                m_SaveData.m_iMaxPanicCoopKills = m_iPanicCoopKills;
            }
        }

        public void UpdateSoloTime(float fElapsedSec)
        {
            // Panic Solo mode
            m_fPreviousTime = m_fPanicSoloTime;
            m_fPanicSoloTime += fElapsedSec;
            // The check is strictly greater, so matching the record leaves it unchanged. Only
            // m_SaveData changes here, and nothing in this class writes it to storage.
            if (m_fPanicSoloTime > m_SaveData.m_fMaxPanicSoloTime)
            {
                m_SaveData.m_fMaxPanicSoloTime = m_fPanicSoloTime;
            }
        }

        public void UpdateCoopTime(float fElapsedSec)
        {
            // Panic Coop mode
            m_fPreviousTime = m_fPanicCoopTime;
            // Same pattern for cooperative time, and it also writes to m_fPreviousTime.
            m_fPanicCoopTime += fElapsedSec;
            if (m_fPanicCoopTime > m_SaveData.m_fMaxPanicCoopTime)
            {
                m_SaveData.m_fMaxPanicCoopTime = m_fPanicCoopTime;
            }
        }
    }
   
}
