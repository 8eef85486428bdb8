using System.Windows.Controls;

namespace IXVELIO.WPF.Controls
{
    /// <summary>
    /// A Grid that styles and templates can address as its own type, apart from plain grids.
    /// </summary>
    public class AGrid : Grid
    {
    }
}
