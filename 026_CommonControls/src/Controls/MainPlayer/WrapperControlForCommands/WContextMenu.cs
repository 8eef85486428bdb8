/*
 * A ContextMenu subclass that adds no behavior; its constructor only calls the base constructor.
 */
using System.Windows;
using System.Windows.Controls;

namespace CommonControls.Controls.MainPlayer.WrapperControlForCommands
{
  public class WContextMenu : ContextMenu
  {
    #region Constructors
    public WContextMenu()
      : base()
    { }
    #endregion
  }
}
