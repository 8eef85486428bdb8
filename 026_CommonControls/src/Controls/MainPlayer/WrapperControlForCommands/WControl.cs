/*
 * A Control subclass that adds no members; its constructor only calls the base.
 */
using System.Windows.Controls;

namespace CommonControls.Controls.MainPlayer.WrapperControlForCommands
{
  public class WControl : Control
  {
    #region Constructors
    public WControl() : base()
    { }
    #endregion
  }
}
