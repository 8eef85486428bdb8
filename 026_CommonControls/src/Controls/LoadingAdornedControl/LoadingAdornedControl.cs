/*
 * Wraps content in an AdornedControl that exposes a Text dependency property, shown as a loading
 * message and defaulting to "Loading ...". The nested ResourceKeys class supplies component
 * resource keys that theme dictionaries can use for the default background, the default content
 * and their styles.
 */
using IXVELIO.WPF.Controls.AdornedControl;
using System.Windows;

namespace CommonControls.Controls.LoadingAdornedControl
{
    public class LoadingAdornedControl : AdornedControl
    {
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text",
                                        typeof(string),
                                        typeof(LoadingAdornedControl),
                                        new PropertyMetadata("Loading ..."));

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public LoadingAdornedControl()
        {
            // Binding to itself lets a template or adorner content bind straight to Text without
            // naming a source.
            this.DataContext = this;
        }

        /// <summary>
        /// Each key is built from the ResourceKeys type and a string id, so a dictionary entry must
        /// use the same type and id to be found.
        /// </summary>
        public static class ResourceKeys
        {
            public static readonly ComponentResourceKey DefaultBackground = new ComponentResourceKey(typeof(ResourceKeys), "DefaultBackground");
            public static readonly ComponentResourceKey DefaultContent = new ComponentResourceKey(typeof(ResourceKeys), "DefaultContent");
            public static readonly ComponentResourceKey DefaultBackgroundStyle = new ComponentResourceKey(typeof(ResourceKeys), "DefaultBackgroundStyle");
            public static readonly ComponentResourceKey DefaultContentStyle = new ComponentResourceKey(typeof(ResourceKeys), "DefaultContentStyle");
        }
    }
}
