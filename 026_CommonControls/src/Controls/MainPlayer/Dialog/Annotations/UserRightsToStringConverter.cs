namespace CommonControls.Controls.MainPlayer.Dialog.Annotations
{
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using CommonControls.Code.MainPlayer.Data;
    using System.Text;

    /// <summary>
    /// Shows a rights value as letter codes joined by "-", in a fixed order: U, P, B, A, D, M. For
    /// example, a value granting users, board and drawings gives "U-B-D"; no rights give an empty
    /// string.
    /// </summary>
    public class UserRightsToStringConverter : IValueConverter
    {
        /// <summary>
        /// Converts (via value) from binding target to binding source.
        /// </summary>
        /// <param name="value">The value produced by the binding target.</param>
        /// <param name="targetType">The type of the target property, as a type reference (System.Type for Microsoft .NET, a TargetType structure for Managed C++).</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <returns>
        /// value
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // If there is a value set
            if (value != null)
            {
                // Initialize the right text
                StringBuilder sb = new StringBuilder();

                // Obtain an user instance 
                AXPlayerController pc = AXPlayerController.Instance();

                // Test the rights
                if (CreateUser.CanManageUsers(System.Convert.ToInt32(value)))
                {
                    // A separator is added only when a code already precedes, so there is never a
                    // leading or doubled "-".
                    if (sb.Length > 0)
                    {
                        sb.Append("-");
                    }

                    sb.Append("U");
                }
                if (CreateUser.CanCreateProjects(System.Convert.ToInt32(value)))
                {
                    if (sb.Length > 0)
                    {
                        sb.Append("-");
                    }

                    sb.Append("P");
                }
                if (CreateUser.CanUseMessageBoard(System.Convert.ToInt32(value)))
                {
                    if (sb.Length > 0)
                    {
                        sb.Append("-");
                    }

                    sb.Append("B");
                }
                if (CreateUser.CanUseAnnotationMessages(System.Convert.ToInt32(value)))
                {
                    if (sb.Length > 0)
                    {
                        sb.Append("-");
                    }

                    sb.Append("A");
                }
                if (CreateUser.CanUseAnnotationDrawings(System.Convert.ToInt32(value)))
                {
                    if (sb.Length > 0)
                    {
                        sb.Append("-");
                    }

                    sb.Append("D");
                }
                if (CreateUser.CanDeleteMessages(System.Convert.ToInt32(value)))
                {
                    if (sb.Length > 0)
                    {
                        sb.Append("-");
                    }

                    sb.Append("M");
                }

                // Set the value of the binding
                return sb.ToString();
            }

            // Return empty because no value
            return "";
        }

        /// <summary>
        /// Converts (via value) from binding source to binding target.
        /// </summary>
        /// <param name="value">The value of the binding source.</param>
        /// <param name="targetTypes">The type to convert to, as a type reference (System.Type for Microsoft .NET, a TargetType structure for Managed C++).</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <returns>ConvertBack is not implemented for this converter.</returns>
        public object ConvertBack(object value, Type targetTypes, object parameter, CultureInfo culture)
        {
            // Binding must be one-way, since the text cannot be turned back into a rights value.
            throw new NotImplementedException();
        }
    }
}
