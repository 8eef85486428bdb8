/*
 * Code-behind for the overlay window that ShowModalDialog places over an owner window. It also
 * exposes component resource keys for the overlay's container resources; each key is created on
 * first access and cached in a static field.
 */
using System.Windows;

namespace IXVELIO.WPF.Windows.DialogOverlay
{
    /// <summary>
    /// The overlay used for creating the modal effect in a Window
    /// </summary>
    public partial class DialogOverlay : Window
    {
        #region ResourceKeys
        private static ResourceKey _RK_container = null;

        private static ResourceKey _RK_container_GENERIC = null;
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public DialogOverlay()
        {
            this.InitializeComponent();
        }

        #region [ Resource Keys ]

        /// <summary>
        /// Keys compare by owner type and name, so XAML that uses the same type and name finds the
        /// same resource.
        /// </summary>
        public static ResourceKey RK_container { get { return _RK_container ?? (_RK_container = new ComponentResourceKey(typeof(DialogOverlay), "RK_container")); } }

        public static ResourceKey RK_container_GENERIC { get { return _RK_container_GENERIC ?? (_RK_container_GENERIC = new ComponentResourceKey(typeof(DialogOverlay), "RK_container_GENERIC")); } }

        #endregion
    }
}
