/*
 * Gives each user ID a fixed brush from a palette of 17 colours, in the order users are first
 * seen, so the same ID always gets the same colour from a given instance. The constructor fills
 * the palette. GetColourFromUser creates the ID-to-index map on its first call and hands out
 * indices in turn, wrapping around the palette.
 */
using System.Collections.Generic;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.Database;

namespace CommonControls.Controls.MainPlayer.Dialog.Annotations
{
    public class UserColours
    {
        private List<System.Windows.Media.Brush> m_userColours;

        /// <summary>
        /// Setting the palette does not reset the user-to-index map. With an empty palette every
        /// lookup throws, whether through the index or the modulo.
        /// </summary>
        public List<System.Windows.Media.Brush> userColours
        {
            get { return m_userColours; }
            set { m_userColours = value; }
        }

        /// <summary>
        /// Null until the first call of GetColourFromUser, the only method that writes it.
        /// </summary>
        Dictionary<int, int> m_userToColourIndex;  //Given a user, which colour index are they asociatd with

        public System.Windows.Media.Brush GetColourFromUser(int iUserID)
        {
            if (m_userToColourIndex != null)
            {
                if (m_userToColourIndex.ContainsKey(iUserID))
                {   //the user already has an index
                    return this.userColours[m_userToColourIndex[iUserID]];
                }
                else
                {   //First time this user is seen
                    // The index is taken from the map's size before this user is inserted, so the
                    // nth distinct user gets n-1 modulo the palette size. With 17 colours the 2nd
                    // user gets 1, and the 18th wraps back to 0 and shares the first user's
                    // colour.
                    m_userToColourIndex[iUserID] = m_userToColourIndex.Count % this.userColours.Count;
                    return this.userColours[m_userToColourIndex[iUserID]];
                }
            }
            else
            {   //First user to be given a colour
                // The first user seen gets index 0, the same index the modulo branch would give
                // for an empty map.
                m_userToColourIndex = new Dictionary<int, int>();
                m_userToColourIndex[iUserID] = 0;
                return this.userColours[0];
            }

        }

        /// <summary>
        /// Palette order decides which user gets which colour: index 0 goes to the first user seen,
        /// index 1 to the second, and so on.
        /// </summary>
        private void InitUserColours()
        {
            userColours = new List<System.Windows.Media.Brush>();
            userColours.Add((System.Windows.Media.SolidColorBrush)(new System.Windows.Media.BrushConverter().ConvertFrom("#ff808080")));
            userColours.Add((System.Windows.Media.SolidColorBrush)(new System.Windows.Media.BrushConverter().ConvertFrom("#FFC9DECB")));
            userColours.Add((System.Windows.Media.SolidColorBrush)(new System.Windows.Media.BrushConverter().ConvertFrom("#FFE3D6AA")));
            userColours.Add((System.Windows.Media.SolidColorBrush)(new System.Windows.Media.BrushConverter().ConvertFrom("#ffFFCECE")));
            userColours.Add((System.Windows.Media.SolidColorBrush)(new System.Windows.Media.BrushConverter().ConvertFrom("#ffE6DBFF")));
            userColours.Add((System.Windows.Media.SolidColorBrush)(new System.Windows.Media.BrushConverter().ConvertFrom("#ffFFF9FF")));
            userColours.Add((System.Windows.Media.SolidColorBrush)(new System.Windows.Media.BrushConverter().ConvertFrom("#ffBBBBFF")));
            userColours.Add((System.Windows.Media.SolidColorBrush)(new System.Windows.Media.BrushConverter().ConvertFrom("#ffEAFFEF")));
            userColours.Add((System.Windows.Media.SolidColorBrush)(new System.Windows.Media.BrushConverter().ConvertFrom("#ffFFEBD9")));
            userColours.Add((System.Windows.Media.SolidColorBrush)(new System.Windows.Media.BrushConverter().ConvertFrom("#ffC0E7F3")));
            userColours.Add((System.Windows.Media.SolidColorBrush)(new System.Windows.Media.BrushConverter().ConvertFrom("#FFFFC4FF")));
            userColours.Add((System.Windows.Media.SolidColorBrush)(new System.Windows.Media.BrushConverter().ConvertFrom("#FFFF8E8E")));
            userColours.Add((System.Windows.Media.SolidColorBrush)(new System.Windows.Media.BrushConverter().ConvertFrom("#FFFFAC62")));
            userColours.Add((System.Windows.Media.SolidColorBrush)(new System.Windows.Media.BrushConverter().ConvertFrom("#FFEEEEA2")));
            userColours.Add((System.Windows.Media.SolidColorBrush)(new System.Windows.Media.BrushConverter().ConvertFrom("#FFDDCEFF")));
            userColours.Add((System.Windows.Media.SolidColorBrush)(new System.Windows.Media.BrushConverter().ConvertFrom("#FFF2FFEA")));
            userColours.Add((System.Windows.Media.SolidColorBrush)(new System.Windows.Media.BrushConverter().ConvertFrom("#FFFF97CB")));
        }

        public UserColours()
        {
            InitUserColours();
        }
    }
}
