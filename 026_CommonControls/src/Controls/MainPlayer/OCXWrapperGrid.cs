/*
 * A Grid subclass with an empty constructor that adds no behavior of its own.
 */
using System.Windows.Controls;

namespace CommonControls.Controls.MainPlayer
{
    public class OCXWrapperGrid : Grid
    {
        public OCXWrapperGrid()
        {
            
        }
    }
}
