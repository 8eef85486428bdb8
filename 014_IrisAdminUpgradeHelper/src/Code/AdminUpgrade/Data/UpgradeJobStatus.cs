/*
 * Job progress states, stored as numbers: Success is zero and Pending is negative.
 */
namespace IrisAdminUpgradeHelper.Code.AdminUpgrade.Data
{
	public enum UpgradeJobStatus
	{
		Pending = -1,
		Success = 0,
		PrepareToDownloadInstaller = 1,
		DownloadingInstaller = 2,
		DownloadedInstaller = 3,
		Installing = 4,
		Fail = 5,
	}
}
