/*
 * Holds the choices that start a game: the mode, the two players' pad indices and the start level.
 * The default is the unset state (EGM_INVALID, level -1, both players on pad One), and the copy
 * constructor copies each field.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace DualZone360
{
    class GameModeData
    {
        public EGameMode m_eGameMode;
        public PlayerIndex m_Player1;
        public PlayerIndex m_Player2;
        public int m_iStartLevel;

        public GameModeData()
        {
            m_eGameMode = EGameMode.EGM_INVALID;
            m_Player1 = PlayerIndex.One;
            m_Player2 = PlayerIndex.One;
            m_iStartLevel = -1;
        }

        public GameModeData(GameModeData gameData)
        {
            m_eGameMode = gameData.m_eGameMode;
            m_Player1 = gameData.m_Player1;
            m_Player2 = gameData.m_Player2;
            m_iStartLevel = gameData.m_iStartLevel;
        }
    }
}
