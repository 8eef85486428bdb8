/*
 * Supplies the About dialog's code-behind: a constructor that loads the XAML layout, and static
 * resource keys that styles and templates use to look up the dialog's window, container, product
 * header, product name and logo resources. Each key is a ComponentResourceKey built from the About
 * type and a fixed string id the first time it is read. It is then cached in a private static
 * field, so every later read returns the same instance. The _GENERIC keys follow the same pattern
 * with their own ids.
 */
using CommonControls.Code.MainPlayer.Applications;
using CommonControls.resources;
using System.Windows;

namespace CommonControls.Controls.MainPlayer.Dialog.About
{
    /// <summary>
    /// Interaction logic for About.xaml
    /// </summary>
    public partial class About
    {
        public About()
        {
            // Loads the layout from About.xaml; named elements exist only after this returns.
            this.InitializeComponent();
        }

        #region resource key

        #region RK_window
        /// <summary>
        /// window ResourcekKey of <see cref="Window"/> window.
        /// </summary>
        public static ResourceKey RK_window
        {
            get
            {
                // ComponentResourceKey equality is based on the type and the id, so this key
                // matches a resource declared in XAML with the About type and the "RK_window" id.
                if (_RK_window == null)
                    _RK_window = new ComponentResourceKey(typeof(About), "RK_window");

                return _RK_window;
            }
        }
        /// <summary>
        /// Cache for RK_window; it stays null until the getter first runs.
        /// </summary>
        private static ResourceKey _RK_window;


        /// <summary>
        /// The id differs from RK_window only by the _GENERIC suffix, so it resolves to a separate
        /// resource entry.
        /// </summary>
        public static ResourceKey RK_window_GENERIC
        {
            get
            {
                if (_RK_window_GENERIC == null)
                    _RK_window_GENERIC = new ComponentResourceKey(typeof(About), "RK_window_GENERIC");

                return _RK_window_GENERIC;
            }
        }
        private static ResourceKey _RK_window_GENERIC;

        #endregion

        #region RK_container
        /// <summary>
        /// window ResourcekKey of <see cref="Window"/> container.
        /// </summary>
        public static ResourceKey RK_container
        {
            get
            {
                // Same lazy build-and-cache as RK_window, using the "RK_container" id.
                if (_RK_container == null)
                    _RK_container = new ComponentResourceKey(typeof(About), "RK_container");

                return _RK_container;
            }
        }
        private static ResourceKey _RK_container;


        public static ResourceKey RK_container_GENERIC
        {
            get
            {
                if (_RK_container_GENERIC == null)
                    _RK_container_GENERIC = new ComponentResourceKey(typeof(About), "RK_container_GENERIC");

                return _RK_container_GENERIC;
            }
        }
        private static ResourceKey _RK_container_GENERIC;

        #endregion

        #region RK_productHeader
        /// <summary>
        /// window ResourcekKey of <see cref="Window"/> productHeader.
        /// </summary>
        public static ResourceKey RK_productHeader
        {
            get
            {
                // Built on first read and then reused, like the other keys.
                if (_RK_productHeader == null)
                    _RK_productHeader = new ComponentResourceKey(typeof(About), "RK_productHeader");

                return _RK_productHeader;
            }
        }
        private static ResourceKey _RK_productHeader;

        #endregion

        #region RK_productName
        /// <summary>
        /// window ResourcekKey of <see cref="Window"/> productName.
        /// </summary>
        public static ResourceKey RK_productName
        {
            get
            {
                if (_RK_productName == null)
                    _RK_productName = new ComponentResourceKey(typeof(About), "RK_productName");

                return _RK_productName;
            }
        }
        private static ResourceKey _RK_productName;


        public static ResourceKey RK_productName_GENERIC
        {
            get
            {
                // This is the generic counterpart of RK_productName and has its own cached
                // instance.
                if (_RK_productName_GENERIC == null)
                    _RK_productName_GENERIC = new ComponentResourceKey(typeof(About), "RK_productName_GENERIC");

                return _RK_productName_GENERIC;
            }
        }
        private static ResourceKey _RK_productName_GENERIC;

        #endregion

        #region RK_logo
        /// <summary>
        /// window ResourcekKey of <see cref="Window"/> logo.
        /// </summary>
        public static ResourceKey RK_logo
        {
            get
            {
                // Built on first read and cached in _RK_logo.
                if (_RK_logo == null)
                    _RK_logo = new ComponentResourceKey(typeof(About), "RK_logo");

                return _RK_logo;
            }
        }
        private static ResourceKey _RK_logo;

        #endregion

        #endregion
    }
}
