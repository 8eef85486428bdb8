/*
 * Wires a day-info toggle for a date picker: the selection content binds a routed command to its
 * own handler and, when its template is applied, points the template's PART_ShowDayInfo button at
 * that command.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace CommonControls.Controls
{
    public partial class DatePicker
    {
    }

    public class DatePickerSelectionContent : PresentationElement
    {
        public DatePickerSelectionContent()
        {
            CommandBindings.Add(new CommandBinding(Commands.ToggleShowDayInfo, ToggleShowDayInfo_Execute));
        }

        public override void OnApplyTemplate()
        {
            Button btnShowDayInfo = this.Template.FindName("PART_ShowDayInfo", this) as Button;
            if (btnShowDayInfo != null)
            {
                btnShowDayInfo.Command = Commands.ToggleShowDayInfo;
            }
            base.OnApplyTemplate();
        }

        internal void ToggleShowDayInfo_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            // Acts only when this element is templated by a DatePicker; otherwise the command does
            // nothing.
            DatePicker dp = this.TemplatedParent as DatePicker;
            if (dp != null)
                dp.ShowDayInfo = !dp.ShowDayInfo; //toggle it.
        }

        #region Commands

        public class Commands
        {
            public static readonly RoutedUICommand ToggleShowDayInfo = new RoutedUICommand("ToggleShowDayInfo", "ToggleShowDayInfo", typeof(DatePicker));

        }
        #endregion Commands
    }
}
