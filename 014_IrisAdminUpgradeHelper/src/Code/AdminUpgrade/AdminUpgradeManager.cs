/*
 * Runs a resumable installer upgrade driven by a JSON job file kept in an Upgrade folder under the
 * product's public directory. Upgrade loads the job and checks its id against the caller's. It
 * then advances the job through download, validation and silent install, writing each new status
 * back with SaveUpgradeJob so that a later call resumes from the saved step. SaveUpgradeJob holds
 * the job file open exclusively while it rereads the file, checks the id and rewrites it. Once
 * past the initial checks, and whatever the outcome, Upgrade restarts services that were running
 * before the install, removes downloaded files and deletes the scheduled upgrade task.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.ServiceProcess;
using System.Threading;

using IrisAdminUpgradeHelper.Code.AdminUpgrade.Data;

using static IrisWebServerLibrary.Config;

using IXVELIO.DataTypeHandle;
using IXVELIO.IO;
using IXVELIO.Util;

namespace IrisAdminUpgradeHelper.Code.AdminUpgrade
{
	public class AdminUpgradeManager
	{
		/// <summary>
		/// Result of SaveUpgradeJob: Success is set only after the file is rewritten, and ErrMsg
		/// carries the id-mismatch message.
		/// </summary>
		public class SaveUpgradeJobResult
		{
			public bool Success { get; set; }
			public string ErrMsg { get; set; }
		}

		/// <summary>
		/// Result of Upgrade: ErrMsg holds either a validation message or the text of the exception
		/// that failed the job.
		/// </summary>
		public class UpgradeResult
		{
			public bool Success { get; set; }
			public string ErrMsg { get; set; }
		}

		private static string _UpgradeDir = null;
		/// <summary>
		/// Computed on first read and then cached; a failure to create the folder is swallowed, so
		/// the path is returned even if the folder does not exist.
		/// </summary>
		public static string UpgradeDir
		{
			get
			{
				if(_UpgradeDir == null)
				{
					_UpgradeDir = Path.Combine(Paths.PublicProductDir, "Upgrade");
					try
					{
						DirectoryHelper.CreateDirectoryIfNotExist(_UpgradeDir, false);
					}
					catch (Exception)
					{
					}
				}

				return _UpgradeDir;
			}
		}

		/// <summary>
		/// Initialised with the type, so its first use triggers UpgradeDir and the folder creation.
		/// </summary>
		public static string JobFilePath = Path.Combine(UpgradeDir, "job.json");

		/// <summary>
		/// Returns null on any read or parse failure, including a missing file, so callers cannot
		/// tell these cases apart.
		/// </summary>
		public UpgradeJob LoadUpgradeJob()
		{
			try
			{
				return UpgradeJob.Deserialize(File.ReadAllText(AdminUpgradeManager.JobFilePath));
			}
			catch(Exception)
			{
			}

			return null;
		}

		/// <summary>
		/// Rewrites the job file in place while holding it with FileShare.None, so no other handle
		/// can read or write it in between. A null job leaves the file empty.
		/// </summary>
		public SaveUpgradeJobResult SaveUpgradeJob(UpgradeJob job, string jobId)
		{
			SaveUpgradeJobResult res = new SaveUpgradeJobResult();

			FileStream fs = null;
			try
			{
				DateTime st = DateTime.Now;
				// Retries the open every 20 ms for up to 5 seconds, about 250 attempts, while
				// another handle holds the file.
				while(DateTime.Now.Subtract(st).TotalSeconds < 5)
				{
					try
                    {
						fs = new FileStream(AdminUpgradeManager.JobFilePath, FileMode.Open, FileAccess.ReadWrite, FileShare.None);
						break;
                    }
					catch(Exception)
                    {
						Thread.Sleep(20);
                    }
				}

				StreamReader reader = new StreamReader(fs);
                try
                {
					// Content that cannot be parsed is ignored and overwritten. Only a parsed job
					// whose id differs, compared exactly, blocks the write.
					var oldDbContent = UpgradeJob.Deserialize(reader.ReadToEnd());
					if (oldDbContent.id != jobId)
					{
						res.ErrMsg = "Job id is not matched with the one in current job";
						return res;
					}
                }
                catch(Exception)
                {
                }

				StreamWriter writer = new StreamWriter(fs);

				// ReadToEnd left the position at the end; rewinding and truncating makes the new
				// JSON replace the old text instead of being appended to it.
				fs.Seek(0, SeekOrigin.Begin);
				fs.SetLength(0);

				string jsonStr = null;
				
				if(job != null)
                {
					job.last_updated_time = DateTime.Now;
					jsonStr = job.Serialize();
				}

				writer.Write(jsonStr);
				// Closing the writer flushes the JSON and also closes fs.
				writer.Close();

				res.Success = true;
				fs.Close();
			}
			finally
            {
				if (fs != null)
				{
					fs.Dispose();
				}
			}

			return res;
		}

		/// <summary>
		/// Advances the job as far as it can in one call. Validation failures before the try block
		/// return without changing the job and without running the cleanup in the finally block.
		/// </summary>
		public UpgradeResult Upgrade(string jobId, string tempDir)
		{
			UpgradeResult res = new UpgradeResult();

			if(jobId.IsNullOrEmpty(true))
            {
				res.ErrMsg = $"Please specify job id";
				return res;
            }

			if (tempDir.IsNullOrEmpty(true))
			{
				res.ErrMsg = $"Please specify temp directory";
				return res;
			}

			if (!File.Exists(AdminUpgradeManager.JobFilePath))
            {
				res.ErrMsg = $"Job file does not exist";
				return res;
			}

			UpgradeJob job = null;
			try
            {
				job = this.LoadUpgradeJob();
                if (job == null)
                {
					res.ErrMsg = $"Could not find or parse the job";
					return res;
                }
                else
                {
                    // Case-insensitive, so an id that differs only in letter case is accepted.
                    if (!string.Equals(job.id, jobId, StringComparison.OrdinalIgnoreCase))
                    {
						res.ErrMsg = $"Job id is not matched with the one in current job";
						return res;
					}
				}
			}
            catch(Exception)
            {
            }

			ServiceControllerStatus? webServerStartStatus = null;
			ServiceController webServerServiceController = null;

			ServiceControllerStatus? pgSqlStartStatus = null;
			ServiceController pgSqlServiceController = null;

			string dlDir = Path.Combine(tempDir, "Downloads");
			try
			{
				DirectoryHelper.CreateDirectoryIfNotExist(dlDir, false);

				// Any exception below marks the job Fail, so after a failure this call only
				// reports that the job is finished.
				if(job.status == UpgradeJobStatus.Success || job.status == UpgradeJobStatus.Fail)
                {
					res.ErrMsg = $"This job is finished";
					return res;
				}

				if (job.job_param == null)
				{
					throw new Exception($"Please specify job param");
				}

                string installParam = job.job_param.install_param;

				if (installParam.IsNullOrEmpty(true))
				{
					throw new Exception($"Please specify job install param");
				}
				
				// Each status is saved before the work it names. An interrupted run therefore
				// leaves DownloadingInstaller or Installing, which neither block below handles, so
				// such a job falls through to a success result.
				if (job.status == UpgradeJobStatus.PrepareToDownloadInstaller)
				{
					job.status = UpgradeJobStatus.DownloadingInstaller;
					this.SaveUpgradeJob(job, jobId);

                    string downLoadUrl = job.job_param?.get_installer_param?.download_path;
                    if (downLoadUrl.IsNullOrEmpty(true))
                    {
						throw new Exception($"Please specify installer download path");
					}

					string downloadedInstallerPath = Path.Combine(dlDir, jobId + ".exe");
					// An installer already saved at jobId.exe is reused instead of being
					// downloaded again.
					if (!File.Exists(downloadedInstallerPath))
					{
						using (WebClient webClient = new WebClient())
						{
							// A null proxy makes WebClient connect directly instead of through the
							// system proxy.
							webClient.Proxy = null;
							webClient.DownloadFile(downLoadUrl, downloadedInstallerPath);
						}
					}

					job.status = UpgradeJobStatus.DownloadedInstaller;
					job.downloaded_installer_save_path = downloadedInstallerPath;
					this.SaveUpgradeJob(job, jobId);
				}

				// Also reached in the same call right after a download, because the block above
				// leaves the status at DownloadedInstaller.
				if (job.status == UpgradeJobStatus.DownloadedInstaller)
                {
					string downloadedInstallerPath = job.downloaded_installer_save_path;

                    if(downloadedInstallerPath.IsNullOrEmpty(true))
                    {
						throw new Exception($"Did not find installer file from saved path");
					}

                    bool isValidInstaller = false;

                    try
                    {
						// The file is accepted only when the product name in its version resource
						// equals the fixed string exactly. An unreadable file or a missing name
						// throws inside the try, which leaves it rejected.
						FileVersionInfo fileVersion = System.Diagnostics.FileVersionInfo.GetVersionInfo(downloadedInstallerPath);
						if (fileVersion != null)
						{
							if (fileVersion.ProductName.Equals("DorsaDex Iris Admin"))
							{
                                isValidInstaller = true;
							}
						}
					}
                    catch(Exception)
                    {
                    }

                    if(!isValidInstaller)
                    {
                        throw new Exception($"The installer file is not a proper Iris Admin installer");
					}

					job.status = UpgradeJobStatus.Installing;
					this.SaveUpgradeJob(job, jobId);

					// Statuses are recorded before the installer runs so that the finally block
					// restarts only services that were running; a service that cannot be queried
					// keeps a null status and is never started.
					try
                    {
						webServerServiceController = new ServiceController("IrisWebServerService");
						webServerStartStatus = webServerServiceController.Status;
                    }
					catch(Exception)
                    {
                    }

					try
                    {
						pgSqlServiceController = new ServiceController("postgresql-x64-14");
						pgSqlStartStatus = pgSqlServiceController.Status;
					}
					catch (Exception)
					{
					}

					// The caller's install parameters follow the /S switch.
					string arg = "/S " + installParam;

					var pr = ProcessHelper.RunProcess(downloadedInstallerPath, arg, null, false, 1800000, false, true, null, null);

					var outString = pr.output;
					string errMsg = null;
					// The error text falls back from stderr to stdout and then to the exit code;
					// for example, exit code 2 with no output throws "Installer exited with code
					// 2".
					if (pr.exitCode != 0)
					{
						errMsg = pr.error;
						if (errMsg.IsNullOrEmpty(false))
						{
							errMsg = pr.output;
						}
						if (errMsg.IsNullOrEmpty(true))
						{
							errMsg = $"Installer exited with code {pr.exitCode}";
						}
					}

					if (!errMsg.IsNullOrEmpty(true))
					{
						throw new Exception(errMsg);
					}

					job.status = UpgradeJobStatus.Success;
					job.finish_time = DateTime.Now;
					this.SaveUpgradeJob(job, jobId);
				}

				res.Success = true;
				return res;
			}
			catch(Exception e)
            {
				// ErrMsg starts as null, so the concatenation yields just the exception message.
				res.ErrMsg += e.Message;

				try
				{
					// Persists the failure with its message and finish time; an error while saving
					// is swallowed.
					job.status = UpgradeJobStatus.Fail;
					job.err_msg = e.Message;
					job.finish_time = DateTime.Now;
					this.SaveUpgradeJob(job, jobId);
				}
				catch (Exception)
				{
				}
            }
            finally
            {
				if(webServerServiceController != null)
                {
                    try
                    {
						webServerServiceController.Refresh();

						// Starts the service only if it was Running before and is not now, so a
						// service that was stopped before the upgrade stays stopped.
						if (webServerStartStatus == ServiceControllerStatus.Running && webServerServiceController.Status != ServiceControllerStatus.Running)
						{
							webServerServiceController.Start();
						}
					}
					catch(Exception)
                    {
                    }
				}

				if (pgSqlServiceController != null)
				{
					try
					{
						pgSqlServiceController.Refresh();

						if (pgSqlStartStatus == ServiceControllerStatus.Running && pgSqlServiceController.Status != ServiceControllerStatus.Running)
						{
							pgSqlServiceController.Start();
						}
					}
					catch (Exception)
					{
					}
				}

				try
				{
					// Deletes only the top-level files in Downloads; subfolders remain.
					DirectoryInfo di = new DirectoryInfo(dlDir);

					FileInfo[] files = di.GetFiles();
					foreach (FileInfo fileInfo in files)
					{
						fileInfo.Delete();
					}
				}
				catch(Exception)
                {
                }

				try
				{
					// Removes the scheduled task on every path that entered the try block,
					// including the finished-job return, and ignores any failure.
					ProcessHelper.RunProcess("schtasks", "/delete /f /tn IrisAdminUpgrade", null, false, 20000, true, true, null, null);
				}
				catch (Exception)
				{
				}
			}

			return res;
		}
	}
}
