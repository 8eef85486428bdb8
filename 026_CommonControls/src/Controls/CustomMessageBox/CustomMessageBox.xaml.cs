/*
 * Shows a modal message box whose visible buttons, default choice and returned result all follow
 * from the button setting. Clicks arrive as routed commands bound in the constructor. Each
 * Executed handler stores a result and closes the window, and the Closed handler then coerces that
 * result into one the button set allows. ShowDialog blocks on the base dialog and returns the
 * coerced result, while PropertyChanged lets XAML bindings track the captions, icon and button
 * visibility.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using CommonControls.resources;
using System.Windows.Controls.Primitives;

namespace CommonControls.Controls.CustomMessageBox
{
    public partial class CustomMessageBox : IXVELIO.WPF.Windows.RWindow.RWindow, INotifyPropertyChanged
    {
        /// <summary>
        /// Button captions, loaded from the Strings resources in the constructor; callers may
        /// overwrite them before showing.
        /// </summary>
        private string _TEXT_Okay;
        private string _TEXT_Cancel;
        private string _TEXT_Yes;
        private string _TEXT_No;
        private MessageBoxButton _button;
        /// <summary>
        /// Starts as the enum default and is overwritten by a command or normalized on close.
        /// </summary>
        private MessageBoxResult _result;
        private MessageBoxResult? _defaultResult;
        private MessageBoxImage _icon;
        /// <summary>
        /// Optional extra condition for the OK command, consulted only while OK is visible.
        /// </summary>
        private Func<bool> _okayCanExecute;

        public string TEXT_Okay { get { return _TEXT_Okay; } set { if (_TEXT_Okay == value) return; _TEXT_Okay = value; OnPropertyChanged("TEXT_Okay"); } }
        public string TEXT_Cancel { get { return _TEXT_Cancel; } set { if (_TEXT_Cancel == value) return; _TEXT_Cancel = value; OnPropertyChanged("TEXT_Cancel"); } }
        public string TEXT_Yes { get { return _TEXT_Yes; } set { if (_TEXT_Yes == value) return; _TEXT_Yes = value; OnPropertyChanged("TEXT_Yes"); } }
        public string TEXT_No { get { return _TEXT_No; } set { if (_TEXT_No == value) return; _TEXT_No = value; OnPropertyChanged("TEXT_No"); } }

        /// <summary>
        /// Also raises notifications for the four visibility flags and ActualDefaultResult, because
        /// they are computed from this value and have no setters of their own.
        /// </summary>
        public MessageBoxButton button { get { return _button; } set { if (_button == value) return; _button = value; OnPropertyChanged("OK_Visible"); OnPropertyChanged("Cancel_Visible"); OnPropertyChanged("Yes_Visible"); OnPropertyChanged("No_Visible"); OnPropertyChanged("ActualDefaultResult"); OnPropertyChanged("button"); } }
        public MessageBoxResult result { get { return _result; } set { if (_result == value) return; _result = value; OnPropertyChanged("result"); } }
        /// <summary>
        /// Compared with Equals because the field is nullable; ActualDefaultResult is re-announced
        /// since it depends on this value.
        /// </summary>
        public MessageBoxResult? defaultResult { get { return _defaultResult; } set { if (Equals(_defaultResult, value)) return; _defaultResult = value; OnPropertyChanged("ActualDefaultResult"); OnPropertyChanged("defaultResult"); } }
        public MessageBoxImage icon { get { return _icon; } set { if (_icon == value) return; _icon = value; OnPropertyChanged("icon"); } }

        /// <summary>
        /// OK shows for OK and OKCancel, Cancel for OKCancel and YesNoCancel, and Yes and No for
        /// YesNo and YesNoCancel.
        /// </summary>
        public bool OK_Visible
        {
            get { return (button == MessageBoxButton.OK || button == MessageBoxButton.OKCancel); }
        }
        public bool Cancel_Visible
        {
            get { return (button == MessageBoxButton.OKCancel || button == MessageBoxButton.YesNoCancel); }
        }
        public bool Yes_Visible
        {
            get { return (button == MessageBoxButton.YesNo || button == MessageBoxButton.YesNoCancel); }
        }
        public bool No_Visible
        {
            get { return (button == MessageBoxButton.YesNo || button == MessageBoxButton.YesNoCancel); }
        }

        public Func<bool> OkayCanExecute { get { return _okayCanExecute; } set { if (Equals(_okayCanExecute, value)) return; _okayCanExecute = value; OnPropertyChanged("OkayCanExecute"); } }

        /// <summary>
        /// Resolves the requested default against the buttons actually shown and otherwise falls
        /// back to the least committal choice: YesNo with defaultResult OK gives No, since only Yes
        /// is honored there; OKCancel with null gives Cancel; OK always gives OK.
        /// </summary>
        public MessageBoxResult ActualDefaultResult
        {
            get
            {
                if (button == MessageBoxButton.OK)
                    return MessageBoxResult.OK;
                if (button == MessageBoxButton.OKCancel)
                {
                    if (defaultResult != null && defaultResult.Value == MessageBoxResult.OK)
                        return MessageBoxResult.OK;
                    else
                        return MessageBoxResult.Cancel;
                }
                if (button == MessageBoxButton.YesNo)
                {
                    if (defaultResult != null && defaultResult.Value == MessageBoxResult.Yes)
                        return MessageBoxResult.Yes;
                    else
                        return MessageBoxResult.No;
                }
                if (button == MessageBoxButton.YesNoCancel)
                {
                    if (defaultResult != null)
                    {
                        if (defaultResult.Value == MessageBoxResult.Yes)
                            return MessageBoxResult.Yes;
                        else if (defaultResult.Value == MessageBoxResult.No)
                            return MessageBoxResult.No;
                        else
                            return MessageBoxResult.Cancel;
                    }
                    return MessageBoxResult.Cancel;
                }
                return MessageBoxResult.Cancel;
            }
        }

        public CustomMessageBox()
        {
            Padding = new Thickness(4);
            TEXT_Okay = Strings.OK;
            TEXT_Cancel = Strings.Cancel;
            TEXT_Yes = Strings.Yes;
            TEXT_No = Strings.No;
            // Bound on the window itself so commands raised from any element inside it reach these
            // handlers; each CanExecute handler follows button visibility.
            CommandBindings.Add(new CommandBinding(Commands.Okay, Okay_Executed, OK_CanExecute));
            CommandBindings.Add(new CommandBinding(Commands.Cancel, Cancel_Executed, Cancel_CanExecute));
            CommandBindings.Add(new CommandBinding(Commands.Yes, Yes_Executed, Yes_CanExecute));
            CommandBindings.Add(new CommandBinding(Commands.No, No_Executed, No_CanExecute));
            // Hooked before showing so every way of closing, including Escape, passes through
            // result normalization.
            Closed += CustomMessageBox_Closed;
            PreviewKeyDown += CustomMessageBox_PreviewKeyDown;
            InitializeComponent();
        }

        protected override Size MeasureOverride(Size arrangeBounds)
        {
            return base.MeasureOverride(arrangeBounds);
        }

        private void CustomMessageBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Escape closes without setting result, so the Closed handler decides it: with YesNo
            // the untouched result becomes No.
            if (e.Key == Key.Escape)
            {
                Close();
            }
        }

        /// <summary>
        /// A result the set lacks becomes its fallback (Cancel, or No for YesNo), and OK-only
        /// always yields OK; a value set by an Executed handler for a shown button is kept.
        /// </summary>
        private void CustomMessageBox_Closed(object sender, EventArgs e)
        {
            if (button == MessageBoxButton.OK)
                result = MessageBoxResult.OK;
            else if (button == MessageBoxButton.OKCancel)
                result = result == MessageBoxResult.OK ? MessageBoxResult.OK : MessageBoxResult.Cancel;
            else if (button == MessageBoxButton.YesNo)
                result = result == MessageBoxResult.Yes ? MessageBoxResult.Yes : MessageBoxResult.No;
            else if (button == MessageBoxButton.YesNoCancel)
                result = result == MessageBoxResult.Yes ? MessageBoxResult.Yes : (result == MessageBoxResult.No ? MessageBoxResult.No : MessageBoxResult.Cancel);
        }

        /// <summary>
        /// Hides the base method with new, so the typed result comes back only through a
        /// CustomMessageBox reference; by the time base.ShowDialog returns, Closed has normalized
        /// result.
        /// </summary>
        public new MessageBoxResult ShowDialog()
        {
            base.ShowDialog();
            return result;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate first keeps a handler removed between the check and the call
            // from causing a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        public class Commands
        {
            public static readonly RoutedUICommand Okay = new RoutedUICommand("Okay", "Okay", typeof(CustomMessageBox));
            public static readonly RoutedUICommand Cancel = new RoutedUICommand("Cancel", "Cancel", typeof(CustomMessageBox));
            public static readonly RoutedUICommand Yes = new RoutedUICommand("Yes", "Yes", typeof(CustomMessageBox));
            public static readonly RoutedUICommand No = new RoutedUICommand("No", "No", typeof(CustomMessageBox));
        }

        public static class ResourceKeys
        {
            /// <summary>
            /// Typed resource key scoped to ResourceKeys, so XAML can reference the resource
            /// without a bare string key.
            /// </summary>
            public static readonly ComponentResourceKey MessageContentTemplate = new ComponentResourceKey(typeof(ResourceKeys), "MessageContentTemplate");
        }

        internal void Okay_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            result = MessageBoxResult.OK;
            Close();
        }

        internal void Cancel_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            result = MessageBoxResult.Cancel;
            Close();
        }

        internal void Yes_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            result = MessageBoxResult.Yes;
            Close();
        }

        internal void No_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            result = MessageBoxResult.No;
            Close();
        }


        /// <summary>
        /// OK needs to be visible and, if OkayCanExecute is set, needs it to return true; with
        /// YesNo the predicate is never called and OK stays disabled.
        /// </summary>
        internal void OK_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            bool can = OK_Visible;
            if (OK_Visible && OkayCanExecute != null)
                can = OkayCanExecute();

            e.CanExecute = can;
        }

        /// <summary>
        /// Cancel, Yes and No are enabled exactly when their buttons are visible.
        /// </summary>
        internal void Cancel_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.Cancel_Visible;
        }

        internal void Yes_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.Yes_Visible;
        }

        internal void No_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.No_Visible;
        }
    }
}
