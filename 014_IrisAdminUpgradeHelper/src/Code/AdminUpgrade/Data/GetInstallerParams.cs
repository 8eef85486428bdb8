/*
 * Holds the URL that Upgrade downloads the installer from.
 */
namespace IrisAdminUpgradeHelper.Code.AdminUpgrade.Data
{
	public class GetInstallerParams
	{
		public string download_path;
	}
}
