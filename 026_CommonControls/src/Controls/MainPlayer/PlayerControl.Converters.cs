/*
 * WPF converters and resource keys for the main player's window. GetUserDisplay and the sign-in
 * tooltip converter read the logged-in user from the AnnotationProjectManager singleton. The
 * Source 1 title converter reads the current asset package from AXPlayerController and ignores the
 * values it is given, so they act only as update triggers. Every ConvertBack here throws, so these
 * converters only work one way.
 */
using System;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Data;
using CommonControls.Code.MainPlayer.Data;
using IXVELIO.ProgramPattern;
using CommonControls.Code.MainPlayer.AnnotationProject;
using IrisDB;
using IXVELIO.DataTypeHandle;
using System.Windows;
using ixvelio = CommonControls.resources.Strings;

namespace CommonControls.Controls.MainPlayer
{
    public class Converters
    {
        public static string GetUserDisplay()
        {
            var l_u = Singleton<AnnotationProjectManager>.Instance.loggedInUser;
            if (l_u == null)
                return null;
            // A display name that is empty after trimming falls back to userName; no logged-in
            // user gives null.
            string displayUser = l_u.displayName?.Trim();
            if (displayUser.IsNullOrEmpty())
                displayUser = l_u.userName;
            return displayUser;
        }
    }

    public class STRING_SignedInTooltip_Converter : IValueConverter
    {
        #region IValueConverter
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var l_u = Singleton<AnnotationProjectManager>.Instance.loggedInUser;
            if (l_u == null)
                return null;
            string displayName = string.Empty;
            string userName = string.Empty;
            if (l_u != null)
            {
                displayName = l_u.displayName;
                userName = l_u.userName;
            }
            // Unlike GetUserDisplay, the name is not trimmed here, so a whitespace-only display
            // name still picks the format that includes it.
            var format = displayName.IsNullOrEmpty() ?
                ixvelio.MainWindow_Title_SignedIn_Tooltip_WithoutDisplayName_StringFormat :
                ixvelio.MainWindow_Title_SignedIn_Tooltip_StringFormat;
            // Without current database settings, dbIP stays empty.
            var l_cs = cPostGresDatabase.currentDBSettings; 
            var dbIP = string.Empty;
            if (l_cs != null)
            {
                dbIP = l_cs.IPAddress;
            }
            // The three values go to FormatWith as an anonymous object with the properties
            // displayName, userName and dbIP.
            return format.FormatWith(new { displayName, userName, dbIP });
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
        #endregion
    }


    /// <summary>
    /// <para>Dock If Left Or Right</para>
    /// <para>Vertical</para>
    /// <para> else </para>
    /// <para>Horizontal</para>
    /// </summary>
    public class ORIENTATION_AnnotationToolBoxDocking_Converter : IValueConverter
    {
        #region IValueConverter
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A value that is not a Dock, including null, gives Horizontal. Left and Right give
            // Vertical, and Top and Bottom give Horizontal.
            var nd_dk = value as Dock?;
            if (!nd_dk.HasValue)
            {
                return Orientation.Horizontal;
            }
            switch (nd_dk)
            {
                case Dock.Right:
                case Dock.Left:
                    {
                        return Orientation.Vertical;
                    }
                default:
                    {
                        return Orientation.Horizontal;
                    }
            }
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
        #endregion
    }

    public class Source1TitleConverter : IMultiValueConverter
    {
        #region IMultiValueConverter
        public object Convert(object[] values, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string title = "Source 1";
            var apCtrl = AXPlayerController.Instance();
            AssetPackage assetPackage = apCtrl.currentAssetPackage;
            AssetPackage source1 = null;
            string prefix = "";
            // In file-compare mode the title names the first source held by the compare manager
            // and gets the prefix, e.g. "Analyzed Source 1 - X" for display name X. Otherwise it
            // names the current package, and it is just "Source 1" when the display name is empty.
            if (assetPackage?.forFileCompare == true)
            {
                prefix += "Analyzed ";
                source1 = apCtrl.compareFileDifferenceManager.assetPackage_source1;
            }
            else
            {
                source1 = assetPackage;
            }
            string snd = AXPlayerController.GetAssetPackageDisplayName(source1);
            if (!snd.IsNullOrEmpty())
            {
                title = $"{title} - {snd}";
            }
            title = prefix + title;
            return title;
        }

        public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
        #endregion
    }

    public static class ResourceKeys
    {
        /// <summary>
        /// Keys owned by ResourceKeys, used to look up the title-bar quick-bar and sign-in controls
        /// in resources.
        /// </summary>
        public static readonly ComponentResourceKey WindowTitleQuickBarControl = new ComponentResourceKey(typeof(ResourceKeys), "WindowTitleQuickBarControl");
        public static readonly ComponentResourceKey WindowTitleSignInControl = new ComponentResourceKey(typeof(ResourceKeys), "WindowTitleSignInControl");
    }
}
