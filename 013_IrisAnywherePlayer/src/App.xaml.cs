/*
 * Configures the WPF application at startup. It applies a color theme, fills shared static
 * configuration with build, folder, product and branding values, builds pack URIs for the splash
 * and logo images, and finally passes control to Initialization.Start, so that every setting is
 * assigned before that call runs.
 */
using CommonClass;
using CommonClass.Applications;
using IrisTheme;
using CommonControls.Code.MainPlayer;
using CommonControls.Code.MainPlayer.Applications;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using static IrisTheme.SimpleColorThemeHelper;
using Config = CommonControls.Code.MainPlayer.ApplicationSettings.Config;

namespace IrisAnywherePlayer
{
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // ConvertFromString returns object, so each value is cast to Color; a string that does
            // not parse as a color makes startup throw here.
            SimpleColorThemeHelper.SetColor(new SimpleColors
            {
                TextColor = (Color)ColorConverter.ConvertFromString("#ffd1d1d1"),
                HighlightColor = (Color)ColorConverter.ConvertFromString("#FF7e8ee7"),
                HighlightTextColor = (Color)ColorConverter.ConvertFromString("#FF202020"),
                DefaultBackgroundColor = (Color)ColorConverter.ConvertFromString("#FF303030"),
                ErrorTextColor = (Color)ColorConverter.ConvertFromString("#FFF45151")
            });

            Config.IS_64_BIT_BUILD = true;

            CommonClass.Config.COMPANY_FOLDER_NAME = Config_DorsaDex.COMPANY_FOLDER_NAME;
            CommonClass.Config.PRODUCT_FOLDER_NAME = @"Iris QC Anywhere";

            Config.ProductInfo = Products.IRIS_QC_PRO_ANYHERE;
            Config.SalesContactEmail = Config_DorsaDex.SalesContactEmail;
            Config.ProductName = @"Iris QC Anywhere";
            Config.CompanyFullName = Config_DorsaDex.CompanyFullName;
            Config.Trademark = Config_DorsaDex.Trademark;

            // The URI uses the running assembly's own name, so it points at
            // resources/images/splash.png compiled into this assembly even if the assembly is
            // renamed.
            var splashUri = new Uri("pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/resources/images/splash.png");
            Config._LogoImageUri = new Uri("pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/resources/images/logo.png");

            Initialization.Start(splashUri, new Initialization.StartOptions
            {
                OCXNoUI = true,
            });
        }
    }
}
