/*
 * Keeps a vertical list of named items with one selected entry and moves the selection with
 * wrap-around. SelectNext and SelectPrev change only the index. Update eases each item's stored
 * scale so the selected entry grows and the others shrink, and Draw lays items out from those
 * scales, so the animation depends on Update running every frame. GetParent hands back the menu
 * given at construction, for stepping out of nested menus.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace DualZone360
{
    class GameMenu
    {
        List<MenuItem> m_aItems;
        int m_iCurrentItem;
        Vector2 m_v2fPosition;
        float m_fSpacing;
        Color    m_ColorSelected;
        Color    m_ColorUnselected;
        SpriteFont m_SpriteFont;
        GameMenu m_Parent;
        MenuManager m_MenuManager;

        public GameMenu(MenuManager menuManager, Vector2 v2fPos, Color colorSelected, Color colorUnselected, SpriteFont sp, float fSpacing, GameMenu parent)
        {
            m_MenuManager = menuManager;
            m_SpriteFont = sp;
            m_ColorSelected = colorSelected;
            m_ColorUnselected = colorUnselected;
            m_v2fPosition = v2fPos;
            m_fSpacing = fSpacing;
            m_iCurrentItem = 0;
            m_Parent = parent;
            m_aItems = new List<MenuItem>();
        }

        public GameMenu GetParent()
        {
            return m_Parent;
        }

        public void AddItem(string sName)
        {
            MenuItem item = new MenuItem(sName);
            m_aItems.Add(item);
        }
        
        public void SelectNext()
        {
            int iSize = m_aItems.Count;
            // Wraps from the last item back to 0. With an empty list the index stays 0.
            if (m_iCurrentItem<iSize-1)
            {
                m_iCurrentItem++;
            }
            else
            {
                m_iCurrentItem = 0;
            }
        }

        public void SelectPrev()
        {
            int iSize = m_aItems.Count;
            // Wraps from 0 to the last item. With an empty list this sets the index to -1, which
            // matches no item in Update or Draw.
            if (m_iCurrentItem > 0)
            {
                m_iCurrentItem--;
            }
            else
            {
                m_iCurrentItem = iSize-1;
            }
        }

        public void Update(GameTime gameTime)
        {
            // Update the scaled size of the menu items
            int iCount = m_aItems.Count;
            for (int j = 0; j < iCount; j++)
            {
                float myScale = m_aItems[j].GetScale();
                if(j == m_iCurrentItem)
                {
                    if (myScale < 2)
                    {
                        // ElapsedGameTime.Seconds is the whole-seconds part, so frames under a
                        // second add 0.04 per update. Growth stops once the scale reaches 2 and
                        // can end slightly above it. Starting from 1.0, this takes about 25
                        // updates.
                        myScale += 0.04f + 10 * gameTime.ElapsedGameTime.Seconds;
                    }
                }
                else
                {
                    if (myScale > 1 && j != m_iCurrentItem)
                    {
                        // Unselected items shrink by the same step until they reach 1, possibly
                        // ending just below it.
                        myScale -=  0.04f + 10 * gameTime.ElapsedGameTime.Seconds;
                    }
                }

                m_aItems[j].SetScale(myScale);
            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {
           // Begin drawing
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            int iCount = m_aItems.Count;
            string sName = "";
            float fScale = 1.0f;

            for (int j = 0; j < iCount; j++)
            {
                fScale = m_aItems[j].GetScale();
                sName = m_aItems[j].GetName();

                Color myColor = m_ColorUnselected;
                if (j == m_iCurrentItem)
                {
                    myColor = m_ColorSelected;
                }

                
                Vector2 v2fPosItem = m_v2fPosition;
                // Rows are spaced by index times m_fSpacing and do not depend on the scaled
                // heights.
                v2fPosItem.Y += j * m_fSpacing;                

                // Shifts the item up and left by 11 pixels per unit of scale, so larger text
                // spreads around its slot. At scale 2 the shift is 22 pixels each way.
                v2fPosItem.X -= (float)(22.0f * fScale / 2.0f);
                v2fPosItem.Y -= (float)(22.0f * fScale / 2.0f);

                spriteBatch.DrawString(m_SpriteFont, sName, v2fPosItem, myColor, 0.0f, new Vector2(0.0f, 0.0f), fScale, SpriteEffects.None, 0.0f);
            }

            spriteBatch.End();            
        }
    }
}
