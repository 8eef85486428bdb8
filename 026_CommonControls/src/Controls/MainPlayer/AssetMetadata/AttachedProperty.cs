/*
 * Declares two attached properties that XAML can set on any element: a validation-disable flag and
 * a header column width. Each has a static Set/Get pair, which XAML needs in order to recognise an
 * attached property. Neither registers an inherited value, so a setting applies only to the
 * element it is placed on.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Markup;
using CommonControls.Code.MainPlayer.AssetMetadataValidations;
using IXVELIO.Validations;
using IXVELIO.DataTypeHandle;

namespace CommonControls.Controls.MainPlayer.AssetMetadata
{
    public static class AttachedProperty
    {
        #region DisableValidation (bool)

        public static readonly DependencyProperty DisableValidationProperty =
            DependencyProperty.RegisterAttached("DisableValidation", typeof(bool), typeof(AttachedProperty), new FrameworkPropertyMetadata());

        public static void SetDisableValidation(DependencyObject element, bool value)
        {
            element.SetValue(DisableValidationProperty, value);
        }

        public static bool GetDisableValidation(DependencyObject element)
        {
            // An element where the flag is unset returns false, the default for bool.
            return (bool)element.GetValue(DisableValidationProperty);
        }

        #endregion


        #region HeaderGridLength (GridLength)

        public static readonly DependencyProperty HeaderGridLengthProperty =
            DependencyProperty.RegisterAttached("HeaderGridLength", typeof(GridLength), typeof(AttachedProperty), new FrameworkPropertyMetadata());

        public static void SetHeaderGridLength(DependencyObject element, GridLength value)
        {
            element.SetValue(HeaderGridLengthProperty, value);
        }

        public static GridLength GetHeaderGridLength(DependencyObject element)
        {
            return (GridLength)element.GetValue(HeaderGridLengthProperty);
        }

        #endregion

    }
}
