/*
 * Factory contract whose Create returns a System.Windows.Interactivity Behavior.
 */
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace IXVELIO.WPF.Behaviors
{
    public interface IBehaviorCreator
    {
        Behavior Create();
    }
}
