/*
 * Binding converter that turns an enum value into name and integer pairs for a combo box, keeping
 * only members whose position is at least the current value's integer; converting back is not
 * supported.
 */
using System;
using System.Collections.Generic;
using System.Windows.Data;
using System.Windows; 

namespace CommonControls.Controls.MainPlayer.Dialog.Annotations
{
    public class ProjectUsersRightsConverter : IValueConverter
    {
       private class ComboBoxOptions
        {
            public string Name { get; set; }
            public int Value { get; set; }
        }

        public object Convert(object value, Type targetType,
                                  object parameter, System.Globalization.CultureInfo culture)
        {
            List<ComboBoxOptions> options = new List<ComboBoxOptions>();
            try
            {
                String[] myArray = Enum.GetNames(value.GetType());
                Array myValues = Enum.GetValues(value.GetType());
                // Position is compared against the integer value: for an enum with values 0, 1 and
                // 2 and a current value of 1, the options are the members at positions 1 and 2.
                int currentValue = System.Convert.ToInt32(Enum.Parse(value.GetType(), value.ToString()));

                for (int i = 0; i < myValues.Length; ++i)
                {
                    if (i >= currentValue)
                    {
                        ComboBoxOptions option = new ComboBoxOptions { Name = myArray[i], Value = System.Convert.ToInt32(myValues.GetValue(i)) };
                        options.Add(option);
                    }
                }

                return options;
            }
            catch
            {
                return string.Empty;
            }
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
                throw new NotSupportedException();
        }
    }
}
