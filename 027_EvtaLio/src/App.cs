/*
 * Sets the application's color theme, fills the static branding and product settings, and then
 * hands startup to Initialization.Start with a splash image. All settings are assigned before
 * Start is called, and Start is the only call that receives the splash image.
 */
using System;
using CommonClass;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Applications;
using IrisTheme;
using System.Windows;
using System.Windows.Media;
using Config = CommonControls.Code.MainPlayer.ApplicationSettings.Config;

namespace EvtaLio
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
		/// <summary>
		/// OnStartup
		/// </summary>
		protected override void OnStartup(StartupEventArgs e)
		{
			// Calls the base implementation first so the standard Startup event is raised before
			// the theme and settings work below.
			base.OnStartup(e);

			// Each string is an #AARRGGBB hex color. ConvertFromString returns object, hence the
			// cast, and it throws on a string it cannot parse.
			SimpleColorThemeHelper.SetColor(new SimpleColorThemeHelper.SimpleColors()
			{
				TextColor = (Color)ColorConverter.ConvertFromString("#ffd1d1d1"),
				HighlightColor = (Color)ColorConverter.ConvertFromString("#FF9ed7bf"),
				HighlightTextColor = (Color)ColorConverter.ConvertFromString("#FF202020"),
				DefaultBackgroundColor = (Color)ColorConverter.ConvertFromString("#FF303030"),
				ErrorTextColor = (Color)ColorConverter.ConvertFromString("#FFF45151")
			});

			// Init Branding
			Config.IS_64_BIT_BUILD = true;
			// The company folder name is copied from another constant on the same class rather
			// than written out here.
			CommonClass.Config.COMPANY_FOLDER_NAME = CommonClass.Config.NEW_COMPANY_FOLDER_NAME;
			CommonClass.Config.PRODUCT_FOLDER_NAME = "Compar Pro";
			Config.ProductInfo = CommonClass.Applications.Products.IRIS_MEDIA_MATCH;
			Config.SalesContactEmail = Config_DorsaDex.SalesContactEmail;
			Config.ConsumerProductWebsite = Config_DorsaDex.ConsumerProductWebsite;
			Config.ProductName = "Compar Pro";
			Config.CompanyFullName = Config_DorsaDex.CompanyFullName;
			Config.Trademark = Config_DorsaDex.Trademark;
			// The pack URI uses the assembly's own short name, so the image resolves to a resource
			// compiled into this assembly even if the assembly is renamed.
			Uri splashImageUri = new Uri("pack://application:,,,/" + typeof(App).Assembly.GetName().Name + ";component/resources/dorsadex/images/splash.png");
			Config._LogoImageUri = new Uri("pack://application:,,,/" + typeof(App).Assembly.GetName().Name + ";component/resources/dorsadex/images/logo.png");

			// The logo URI goes into Config, and the splash URI is passed directly as the first
			// argument.
			Initialization.Start(splashImageUri, null);
		}
    }
}
