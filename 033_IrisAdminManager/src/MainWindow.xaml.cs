/*
 * The main window of a WPF admin tool that backs up and restores a PostgreSQL database by running
 * the PostgreSQL command-line tools, resets the admin and database passwords, and exports server
 * log entries for a date range. Click handlers validate input, test the connection on a worker
 * thread, run the tool or library call in the background and then report through message boxes.
 * The external executables come from a folder found through an installer registry entry, and
 * credentials come from the shared MainController singleton. The busy overlay is driven by
 * PerformingAction: each operation sets IsDoingAction and ActionText on the current instance, then
 * resets it by assigning a fresh PerformAction, which raises PropertyChanged on the window. The
 * window checks administrator rights when it loads and closes itself if that check or the startup
 * connection test fails.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Collections.Generic;
using static IrisWebServerLibrary.Config;
using IrisAdminManager.Code;
using IrisWebServerLibrary.Database;
using IXVELIO;
using IXVELIO.ProgramPattern;
using Npgsql;
using System.Text;
using System.Globalization;
using IXVELIO.DataTypeHandle;
using System.Threading;
using System.Security.Principal;
using System.Reflection.Emit;

namespace IrisAdminManager
{
	public partial class MainWindow : Window, INotifyPropertyChanged
	{
		#region Enums

		/// <summary>
		/// Backup format chosen by the user: TEXT produces a plain SQL dump, and BINARY adds "-F c"
		/// so pg_dump writes its custom archive format.
		/// </summary>
		public enum BackUpMode
		{
			TEXT,
			BINARY
		}


		#endregion

		#region Constants

		/// <summary>
		/// Registry path and value name of the installer's uninstall entry; the folder holding the
		/// uninstaller is taken as the install root.
		/// </summary>
		const string sIrisAdminInstallLocationRoot = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\DorsaDex Iris DB Server";
		const string sIrisAdminInstallLocationValue = "UninstallString";
		/// <summary>
		/// Relative path, under the install root, of the folder holding pg_dump, pg_restore, psql
		/// and createdb.
		/// </summary>
		const string sPostgresExecutablesSubFolder = "Server\\IrisWebServer\\nginx\\html\\web\\Code\\Iris\\PostgreSQL";

		const string sDatabaseName = "Britedex QC Player";
		const string sPostgresBackupExe = "pg_dump.exe";
		const string sPostgresRestoreExe = "pg_restore.exe";
		const string sPostgresPsqlExe = "psql.exe";
		const string sPostgresCreateDBExe = "createdb.exe";

		/// <summary>
		/// Restore refuses any server whose major version differs from this number.
		/// </summary>
		const int iCurrentPostgresVersion = 17;

		#endregion

		#region private

		/// <summary>
		/// Backing fields for the bound properties below; each setter raises PropertyChanged only
		/// when the value actually changes.
		/// </summary>
		BackUpMode _backupMode;
		bool _enableRestoreLog;
		/// <summary>
		/// The placeholder text is a real value that the click handlers parse as a path, so an
		/// untouched selection is reported as an invalid folder.
		/// </summary>
		string backupSelectedFilePath = "No file selected";
		string restoreSelectedFilePath = "No file selected";
		string restoreLogFilePath = "No file selected";
		bool _logGenerated;
		DateTime _logStartDate;
		DateTime _logEndDate;
		string _logFilePath;
		/// <summary>
		/// Holds the busy state that the UI binds to; it is replaced rather than cleared so that
		/// bindings on the window re-read both flags at once.
		/// </summary>
		PerformAction _performingAction;

		#endregion

		#region constructor/overrides/event lsiteners

		/// <summary>
		/// Runs the startup connection test and sets default log dates and backup mode; the
		/// administrator check waits until the window has loaded.
		/// </summary>
		public MainWindow()
		{
			// Must exist before InitializeComponent so bindings to PerformingAction.IsDoingAction
			// and ActionText find an object at first evaluation.
			PerformingAction = new PerformAction();
			InitializeComponent();
			// Removing before adding guarantees the handler is attached exactly once.
			this.Loaded -= MainWindow_Loaded;
			this.Loaded += MainWindow_Loaded;

			// async void: the call returns at its first await, so the constructor finishes and the
			// window may later close itself when the test fails.
			TestConnection();
			logStartDate = DateTime.Now.ToLocalTime();
			logEndDate = DateTime.Now.ToLocalTime();
			backupMode = BackUpMode.TEXT;
			var path = Paths.DBSetupLogLocation;
		}

		void MainWindow_Loaded(object sender, RoutedEventArgs e)
		{
			CheckIsRunningAsAdministrator();
		}
		
		#endregion
		
		#region local constructed property

		/// <summary>
		/// Lower-case bound properties follow the same pattern as the Pascal-case ones: compare,
		/// store, then notify with the caller's name through CallerMemberName.
		/// </summary>
		public BackUpMode backupMode
		{
			get
			{
				return _backupMode;
			}
			set
			{
				if (this._backupMode == value) return;
				this._backupMode = value;
				OnPropertyChanged();
			}
		}
		
		public bool enableRestoreLog
		{
			get
			{
				return _enableRestoreLog;
			}
			set
			{
				if (this._enableRestoreLog == value) return;
				this._enableRestoreLog = value;
				OnPropertyChanged();
			}
		}

		public string BackupSelectedFilePath
		{
			get
			{
				return backupSelectedFilePath;
			}
			set
			{
				if (string.Equals(backupSelectedFilePath, value)) return;
				backupSelectedFilePath = value;
				OnPropertyChanged();
			}
		}

		public string RestoreSelectedFilePath
		{
			get
			{
				return restoreSelectedFilePath;
			}
			set
			{
				if (string.Equals(restoreSelectedFilePath, value)) return;
				restoreSelectedFilePath = value;
				OnPropertyChanged();
			}
		}
		
		public string RestoreLogFilePath
		{
			get
			{
				return restoreLogFilePath;
			}
			set
			{
				if (string.Equals(restoreLogFilePath, value)) return;
				restoreLogFilePath = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Builds a display format from the current culture, for example "M/d/yyyy h:mm tt" under
		/// en-US, for binding to the log date pickers.
		/// </summary>
		public string DateTimeCurrentCultureFormatString
		{
			get
			{
				return CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern + " " + CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern;
			}
		}

		public bool logGenerated
		{
			get
			{
				return _logGenerated;
			}
			set
			{
				if (this._logGenerated == value) return;
				this._logGenerated = value;
				OnPropertyChanged();
			}
		}

		public DateTime logStartDate
		{
			get
			{
				return _logStartDate;
			}
			set
			{
				if (DateTime.Equals(_logStartDate, value)) return;
				_logStartDate = value;
				OnPropertyChanged();
			}
		}

		public DateTime logEndDate
		{
			get
			{
				return _logEndDate;
			}
			set
			{
				if (DateTime.Equals(_logEndDate, value)) return;
				_logEndDate = value;
				OnPropertyChanged();
			}
		}

		public string logFilePath
		{
			get
			{
				return _logFilePath;
			}
			set
			{
				if (string.Equals(_logFilePath, value)) return;
				_logFilePath = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// object.Equals compares references here, so every new PerformAction assigned by the
		/// handlers always raises the notification.
		/// </summary>
		public PerformAction PerformingAction
		{
			get
			{
				return _performingAction;
			}
			set
			{
				if (object.Equals(_performingAction, value)) return;
				_performingAction = value;
				OnPropertyChanged();
			}
		}
		
		/// <summary>
		/// Busy indicator model with its own change notification, so handlers can flip
		/// IsDoingAction and ActionText without replacing the object.
		/// </summary>
		public class PerformAction : INotifyPropertyChanged
		{
			public event PropertyChangedEventHandler PropertyChanged;
			bool _isDoingAction;
			string _actionText;

			public bool IsDoingAction
			{
				get
				{
					return _isDoingAction; 
				}
				set
				{
					if (this._isDoingAction == value) return;
					this._isDoingAction = value;
					OnPropertyChanged();
				}
			}

			public string ActionText
			{
				get
				{
					return _actionText;
				}
				set
				{
					if (string.Equals(_actionText, value)) return;
					_actionText = value;
					OnPropertyChanged();
				}
			}

			/// <summary>
			/// Raises PropertyChanged only when a listener is attached; the overload below fills
			/// the name in from the calling property.
			/// </summary>
			protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
			{
				PropertyChanged?.Invoke(this, eventArgs);
			}

			protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
			{
				OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
			}
		}

		#endregion

		#region methods

		/// <summary>
		/// Checks whether the current Windows token is in the Administrators role; under UAC a
		/// non-elevated session reports false.
		/// </summary>
		static bool IsRunningAsAdministrator()
		{
			var identity = WindowsIdentity.GetCurrent();
			var principal = new WindowsPrincipal(identity);
			return principal.IsInRole(WindowsBuiltInRole.Administrator);
		}
		/// <summary>
		/// Runs on Loaded so the message box has a shown owner window; closing here ends the app
		/// for users without elevation.
		/// </summary>
		void CheckIsRunningAsAdministrator()
		{
			if (!IsRunningAsAdministrator())
			{
				MessageBox.Show(this, "Please run this application as administrator.", "Iris Admin Manager", MessageBoxButton.OK, MessageBoxImage.Error);
				Close();
			}
		}

		/// <summary>
		/// Shows the busy overlay, tests credentials from the shared MainController off the UI
		/// thread, and closes the window when the test fails or throws.
		/// </summary>
		async void TestConnection()
		{
			PerformingAction.IsDoingAction = true;
			PerformingAction.ActionText = "Checking Database Connection ...";
			MainController mc = Singleton<MainController>.Instance;
			ConnectionManager cm = mc.connectionManager;
			bool isConnectionOkay = false;

			// An exception from TestConnection is swallowed, so isConnectionOkay stays false and
			// is treated as a failed connection.
			await Task.Run(() =>
			{
				try
				{
					isConnectionOkay = ConnectionManager.TestConnection(cm.credentials);
				}
				catch (Exception)
				{
				}
			});

			if (!isConnectionOkay)
			{
				MessageBox.Show(this, "Could not connect to Iris Admin database. " + Environment.NewLine + "Please ensure you have installed Iris Admin properly.", "Iris Admin database connection error", MessageBoxButton.OK, MessageBoxImage.Error);
				Close();
			}
			// Clears the busy overlay; this also runs after Close, which has no effect on this
			// assignment.
			PerformingAction = new PerformAction();
		}
		/// <summary>
		/// Returns null when the key or value is missing; callers pass the result straight to
		/// Path.Combine, which then throws into their outer catch.
		/// </summary>
		string GetPostgresExecutableLocationFromRegistry()
		{
			// Registry.GetValue takes a full key path beginning with the hive name and returns the
			// given default, here null, when the value is absent.
			var installPath = Microsoft.Win32.Registry.GetValue(sIrisAdminInstallLocationRoot, sIrisAdminInstallLocationValue, null);
			if (installPath != null)
			{
				return Path.Combine(Path.GetDirectoryName(installPath.ToString()), sPostgresExecutablesSubFolder);
			}
			return null;
		}
		

		/// <summary>
		/// Validates the chosen backup path, re-tests the connection, runs pg_dump in the
		/// background and reports its exit code; every failure ends in a message box, not an
		/// exception.
		/// </summary>
		async void BackupDatabase_Click(object sender, RoutedEventArgs e)
		{
			
			// Trailing separators are trimmed first so a folder-like input still yields its
			// parent, e.g. "C:\Backups\db.dump" gives "C:\Backups", while "C:\" becomes "C:",
			// whose directory is null and is reported as an invalid folder.
			string sFileSaveDirectory = Path.GetDirectoryName(this.BackupSelectedFilePath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
			if (!string.IsNullOrEmpty(sFileSaveDirectory))
			{
				try
				{
					// FileInfo throws on malformed paths, which sends control to the outer catch
					// and its "is not valid" message.
					FileInfo file = new FileInfo(this.BackupSelectedFilePath);
					string sDirectoryPath = file.DirectoryName;
					if (sFileSaveDirectory != null && Directory.Exists(sFileSaveDirectory))
					{
						string sPostgresExecutablesDirectory = GetPostgresExecutableLocationFromRegistry();
						string sPGDumpPath = Path.Combine(sPostgresExecutablesDirectory, sPostgresBackupExe);

						// The connection is tested again here because the database service may
						// have stopped since startup.
						MainController mc = Singleton<MainController>.Instance;
						ConnectionManager cm = mc.connectionManager;
						bool isConnectionOkay = false;
						await Task.Run(() =>
						{
							try
							{
								isConnectionOkay = ConnectionManager.TestConnection(cm.credentials);
							}
							catch (Exception)
							{
							}
						});
						try
						{
							// The busy overlay is set only after the connection check, so the
							// check itself runs without it.
							if (isConnectionOkay)
							{
								
								PerformingAction.IsDoingAction = true;
								PerformingAction.ActionText = "Backing up database ...";
								int iExitCode = 0;
								try
								{
									await Task.Run(() =>
									{
										iExitCode = BackupDatabase(
											this.BackupSelectedFilePath,
											sPGDumpPath, cm.credentials.Host,
											cm.credentials.Port.ToString(),
											cm.credentials.UserName,
											cm.credentials.Password,
											sDatabaseName,
											backupMode == BackUpMode.TEXT);
									});
								}
								catch (Exception)
								{
								}
								finally
								{
									// Runs even if the background call throws, so the overlay
									// never stays up; in that case iExitCode keeps 0.
									PerformingAction = new PerformAction();
								}
								
								// pg_dump returns 0 on success; -1 here means BackupDatabase could
								// not start the process.
								if (iExitCode != 0)
								{
									MessageBox.Show(this, "Backup failed with exit code " + iExitCode, "Backup Failed", MessageBoxButton.OK, MessageBoxImage.Error);
									return;
								}

								MessageBox.Show(this, "The database was successfully backed up to " + this.BackupSelectedFilePath, "Backup Completed", MessageBoxButton.OK);
								return;
							}

							MessageBox.Show(this, "Could not connect to the database. Please make sure the service is running.", "Database Connection Error", MessageBoxButton.OK, MessageBoxImage.Error);
							return;
						}
						catch (Exception ex)
						{
							return;
						}
					}

					MessageBox.Show(this, "The path '" + sFileSaveDirectory + "' does not exist", "Invalid Path", MessageBoxButton.OK, MessageBoxImage.Error);
				}
				catch
				{
					MessageBox.Show(this, "The path '" + this.BackupSelectedFilePath + "' is not valid", "Invalid Path", MessageBoxButton.OK,  MessageBoxImage.Error);
				}
			}
			else
			{
				MessageBox.Show(this, "The folder '" +sFileSaveDirectory + "' is not valid", "Invalid Directory", MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}

		/// <summary>
		/// Quotes one argument for a Windows command line so it arrives as a single argv entry:
		/// backslashes are literal unless they precede a quote or the closing quote, and there they
		/// must be doubled.
		/// </summary>
		static string QuoteArgument(string value)
		{
			if (value == null) return "\"\"";
			var sb = new StringBuilder("\"");
			int backslashes = 0;
			foreach (char c in value)
			{
				if (c == '\\')
				{
					backslashes++;
					continue;
				}
				// A quote needs its preceding backslashes doubled plus one escaping backslash:
				// x\"y becomes "x\\\"y".
				if (c == '"')
				{
					sb.Append('\\', backslashes * 2 + 1);
					sb.Append('"');
				}
				else
				{
					sb.Append('\\', backslashes);
					sb.Append(c);
				}
				backslashes = 0;
			}
			// Trailing backslashes are doubled so they do not escape the closing quote: C:\dir\
			// becomes "C:\dir\\".
			sb.Append('\\', backslashes * 2);
			sb.Append('"');
			return sb.ToString();
		}

		/// <summary>
		/// Builds the pg_dump command line and runs it synchronously, returning its exit code, or
		/// -1 if the process could not start; it is meant to be called off the UI thread.
		/// </summary>
		static int BackupDatabase( String sTempFilename, String sPGDumpExe, string sHost, string sPort, string sDBUser, string sDBPassword, string sDBName, bool bPlainText)
		{
			string sPlain = "";
			// An empty string keeps pg_dump's default plain SQL output; "-F c" selects the custom
			// archive format that pg_restore reads.
			if (bPlainText == false)
			{
				sPlain = "-F c";
			}

			// Execute the pg_dump executable to backup the database.
			string sArguments
				= "-h " + QuoteArgument(sHost) + " -p " + QuoteArgument(sPort) + " -U " + QuoteArgument(sDBUser) + " -d " + QuoteArgument(sDBName) + " --no-password " + sPlain +" -f " + QuoteArgument(sTempFilename) + " ";
			
			ProcessStartInfo psi = new ProcessStartInfo
			{
				FileName = sPGDumpExe,
				Arguments = sArguments,
				RedirectStandardOutput = true,
				RedirectStandardError = true,
				RedirectStandardInput = true,
				UseShellExecute = false,
				CreateNoWindow = true,
				Verb = "runas"
			};

			// libpq reads the password from PGPASSWORD, and --no-password stops the tool from
			// prompting, since no console is attached.
			psi.Environment["PGPASSWORD"] = sDBPassword;
			// Pointing PGPASSFILE at the NUL device keeps libpq from reading a per-user password
			// file, so only the supplied credentials apply.
			psi.EnvironmentVariables["PGPASSFILE"] = "NUL";
			try
			{
				using (Process process = Process.Start(psi))
				{
					// The streams are read only after the process exits; the captured text is not
					// returned to the caller.
					process.WaitForExit();
					string output = process.StandardOutput.ReadToEnd();
					string error = process.StandardError.ReadToEnd();
					return process.ExitCode;
				}
			}
			catch (Exception ex)
			{
				return -1;
			}
		}
		void RestoreLogBrowseButton_Click(object sender, RoutedEventArgs e)
		{
			string sFilePath = OpenFileLog(true, this.LogFilePathTextBox);
			if (sFilePath != null)
			{
				this.RestoreLogFilePath = sFilePath;
			}
		}


		void RestoreBrowseButton_Click(object sender, RoutedEventArgs e)
		{
			string sFilePath = OpenFile(true, this.RestoreFilePathTextBox);
			if (sFilePath != null)
			{
				this.RestoreSelectedFilePath = sFilePath;
			}
		}

		/// <summary>
		/// Connects to the "postgres" maintenance database, because PostgreSQL will not drop the
		/// database a session is connected to, then drops the target database if it exists.
		/// </summary>
		static void DropDatabase(bool force = true)
		{
			var cs = ConnectionManager.GetConnectionString(IXVELIO.ProgramPattern.Singleton<MainController>.Instance.connectionManager.credentials);
			var csb = new NpgsqlConnectionStringBuilder(cs);
			var dbName = csb.Database;
			// The connection string's database name is read into dbName, but the statements below
			// use the sDatabaseName constant.
			csb.Database = "postgres";

			using (var conn = new NpgsqlConnection(csb.ConnectionString))
			{
				conn.Open();
				if (force)
				{
					// Ends every other session on the target database so the drop is not rejected
					// for active connections; pg_backend_pid excludes this session.
					using (var cmd = new NpgsqlCommand(@"
                    SELECT pg_terminate_backend(pg_stat_activity.pid)
                    FROM pg_stat_activity
                    WHERE pg_stat_activity.datname = @db
                      AND pid <> pg_backend_pid();", conn))
					{
						cmd.Parameters.AddWithValue("db", sDatabaseName);
						cmd.ExecuteNonQuery();
					}
					
					// give a moment for sockets to close
					System.Threading.Thread.Sleep(300);
				}
				string dropSql;
				// WITH (FORCE) exists from PostgreSQL 13; older servers get the plain form, which
				// depends on the termination step above. IF EXISTS makes a missing database
				// succeed silently, and the double quotes keep the name as an exact identifier.
				if (conn.PostgreSqlVersion >= new Version(13, 0))
				{
					dropSql = $"DROP DATABASE IF EXISTS \"{sDatabaseName}\" WITH (FORCE);";
				}
				else
				{
					dropSql = $"DROP DATABASE IF EXISTS \"{sDatabaseName}\";";
				}
				using (var cmd = new NpgsqlCommand(dropSql, conn))
				{
					cmd.ExecuteNonQuery();
				}
			}
		}


		
		/// <summary>
		/// Takes the text before the first dot as the major version: "17.2" gives 17, "16.4
		/// (Debian)" gives 16, and "17beta1" fails to parse, returning false.
		/// </summary>
		static bool TryParseMajorVersion(string version, out int major)
		{
			major = 0;
			if (string.IsNullOrWhiteSpace(version)) return false;
			var parts = version.Split('.');
			if (parts.Length == 0) return false;
			// On a failed parse int.TryParse sets major to 0, matching the default written above.
			return int.TryParse(parts[0], out major);
		}
		/// <summary>
		/// Returns the server_version setting, e.g. "17.2", or null when connecting or querying
		/// fails; the error goes only to the console.
		/// </summary>
		static string GetServerVersion(string connectionString)
		{
			try
			{
				using (var conn = new NpgsqlConnection(connectionString))
				{
					conn.Open();
					using (var cmd = new NpgsqlCommand("SHOW server_version;", conn))
					{
						string version = cmd.ExecuteScalar().ToString();
						return version;
					}
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine("Connection failed: " + ex.Message);
				return null;
			}
		}

		/// <summary>
		/// Restores the selected file after confirmation: check versions, drop and recreate the
		/// database, then run pg_restore or psql according to the detected file format.
		/// </summary>
		async void RestoreDatabase_Click(object sender, RoutedEventArgs e)
		{
			string sFileSaveDirectory = Path.GetDirectoryName(this.RestoreSelectedFilePath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
			if (!string.IsNullOrEmpty(sFileSaveDirectory))
			{
				try
				{
					FileInfo file = new FileInfo(this.RestoreSelectedFilePath);
					string sDirectoryPath = file.DirectoryName;
					if (sFileSaveDirectory != null && Directory.Exists(sFileSaveDirectory))
					{
						string sPostgresExecutablesDirectory = GetPostgresExecutableLocationFromRegistry();
						string sPGRestorePath = Path.Combine(sPostgresExecutablesDirectory, sPostgresRestoreExe);
						string sPGPsqlPath = Path.Combine(sPostgresExecutablesDirectory, sPostgresPsqlExe);
						string sPGCreateDBPath = Path.Combine(sPostgresExecutablesDirectory, sPostgresCreateDBExe);
						string sPGDumpPath = Path.Combine(sPostgresExecutablesDirectory, sPostgresBackupExe);

						MainController mc = Singleton<MainController>.Instance;
						ConnectionManager cm = mc.connectionManager;
						bool isConnectionOkay = false;
						await Task.Run(() =>
						{
							try
							{
								isConnectionOkay = ConnectionManager.TestConnection(cm.credentials);
							}
							catch (Exception)
							{
							}
						});
						try
						{
							if (isConnectionOkay)
							{
								// Defaults to No, so pressing Enter cancels the destructive
								// restore.
								if (MessageBox.Show(this,"The restore process will cause all connections to the database to be lost and the existing Iris database will be destroyed. Are you sure you want to continue with restore?",
									"Continue Restore?", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
								{
								PerformingAction.IsDoingAction = true;
								PerformingAction.ActionText = "Restoring database ...";
									try
									{
										// Format detection decides the tool used later; only
										// CustomBinary and PlainText proceed, and any other result
										// gets the unsupported-format message.
										var srcType = IXVELIO.Postgres.GetBackupFileFormat.DetectBackupType(this.RestoreSelectedFilePath);
										var targetVer = GetServerVersion(ConnectionManager.GetConnectionString(cm.credentials));
										// When the server version cannot be read, this check and
										// the file-version check below are both skipped and the
										// restore goes ahead.
										if (targetVer != null && TryParseMajorVersion(targetVer, out var targetMajor))
										{
											if(targetMajor != iCurrentPostgresVersion)
											{
												MessageBox.Show(this,$"The file can only be restored to version {iCurrentPostgresVersion} of the Postgres Server.", "Restore Failed", MessageBoxButton.OK, MessageBoxImage.Error);
												PerformingAction = new PerformAction();
												return;
											}
										}
										var fileVer = IXVELIO.Postgres.GetBackupFileFormat.GetPostgresVersion(sPGRestorePath, RestoreSelectedFilePath,srcType == IXVELIO.Postgres.PostgresBackupType.PlainText);

										// Compares major versions only: a file from 16.x restores
										// into 17 and one from 18.x is refused; an unreadable file
										// version skips the check.
										if (fileVer != null && TryParseMajorVersion(fileVer, out var fileVerMajor) &&
											targetVer != null && TryParseMajorVersion(targetVer, out var serverMajor))
										{
											// block restoring a 10.x dump into 9.x server 
											if (fileVerMajor > serverMajor)
											{
												MessageBox.Show(this,$"The file was created using a newer version of Postgres and cannot be restored.", "Restore Failed", MessageBoxButton.OK, MessageBoxImage.Error);
												PerformingAction = new PerformAction();
												return;
											}
										}

										int iExitCode = 0;
										// Both branches run drop, create and restore in order on
										// one worker thread; the same database name is used by all
										// three steps.
										if (srcType == IXVELIO.Postgres.PostgresBackupType.CustomBinary)
										{
											
											await Task.Run(() =>
											{
												// DropDatabase throws on connection or SQL errors;
												// that surfaces at the await and lands in the
												// restoreEx catch with its message.
												DropDatabase(true);
												iExitCode = CreateIrisDB(
												sPGCreateDBPath,
												cm.credentials.Host,
												cm.credentials.Port.ToString(),
												cm.credentials.UserName,
												cm.credentials.Password,
												sDatabaseName
												);
												// iExitCode is overwritten, so the result shown to
												// the user is the restore tool's exit code alone.
												iExitCode = BinaryRestoreDatabase(
													this.RestoreSelectedFilePath,
													sPGRestorePath,
													cm.credentials.Host,
													cm.credentials.Port.ToString(),
													cm.credentials.UserName,
													cm.credentials.Password,
													sDatabaseName,
													enableRestoreLog,
													RestoreLogFilePath
												);
											});
										}
										else if(srcType == IXVELIO.Postgres.PostgresBackupType.PlainText)
										{
											await Task.Run(() =>
											{
												DropDatabase(true); 
												iExitCode = CreateIrisDB(
												sPGCreateDBPath,
												cm.credentials.Host,
												cm.credentials.Port.ToString(),
												cm.credentials.UserName,
												cm.credentials.Password,
												sDatabaseName
												);
											
												// Plain SQL dumps are replayed through psql with -f,
												// while custom archives need pg_restore.
												iExitCode = TextRestoreDatabase(
													this.RestoreSelectedFilePath,
													sPGPsqlPath,
													cm.credentials.Host,
													cm.credentials.Port.ToString(),
													cm.credentials.UserName,
													cm.credentials.Password,
													sDatabaseName,
													enableRestoreLog,
													RestoreLogFilePath
												);
											
											});
										}
										else
										{
											PerformingAction = new PerformAction();
											MessageBox.Show(this, "The file format is not supported for restore.", "Restore Failed", MessageBoxButton.OK, MessageBoxImage.Error);
											return;
										}
										
										// The overlay is reset before the result message so the
										// window is usable while the box is shown.
										PerformingAction = new PerformAction();
										if(iExitCode == 0)
										{ 
											MessageBox.Show(this, "The database was successfully restored from file " + this.RestoreSelectedFilePath, "Restore Completed", MessageBoxButton.OK);
										}
										else
										{
											MessageBox.Show(this, "Restore failed with exit code " + iExitCode, "Restore Failed", MessageBoxButton.OK, MessageBoxImage.Error);
										}
										return;
									}
									catch (Exception restoreEx)
									{
										PerformingAction = new PerformAction();
										MessageBox.Show(this, "Restore failed: " + restoreEx.Message, "Restore Failed", MessageBoxButton.OK, MessageBoxImage.Error);
										return;
									}
								}
							}
							else
							{
								MessageBox.Show(this, "Could not connect to the database. Please make sure the service is running.", "Database Connection Error", MessageBoxButton.OK, MessageBoxImage.Error);
							}
							return;
						}
						catch (Exception ex)
						{
							return;
						}
					}

					MessageBox.Show(this, "The path '" + sFileSaveDirectory + "' does not exist", "Invalid Path", MessageBoxButton.OK, MessageBoxImage.Error);
				}
				catch
				{
					MessageBox.Show(this, "The path '" + this.RestoreSelectedFilePath + "' is not valid", "Invalid Path", MessageBoxButton.OK, MessageBoxImage.Error);
				}
			}
			else
			{
				MessageBox.Show(this, "The folder '" + sFileSaveDirectory + "' is not valid", "Invalid Directory", MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}
		/// <summary>
		/// Runs createdb for the named database with the given connection settings and returns its
		/// exit code, or -1 if the process could not start.
		/// </summary>
		static int CreateIrisDB(
			string sCreateDBExe,
			string sHost,
			string sPort,
			string sDBUser,
			string sDBPassword,
			string sDBName
		)
		{
			// The database name is a positional argument for createdb, not a -d option.
			string sArguments = "-h " + QuoteArgument(sHost) + " -p " + QuoteArgument(sPort) + " -U " + QuoteArgument(sDBUser) + " " + QuoteArgument(sDBName) + " --no-password";
			ProcessStartInfo psi = new ProcessStartInfo
			{
				FileName = sCreateDBExe,
				Arguments = sArguments,
				RedirectStandardOutput = true,
				RedirectStandardError = true,
				UseShellExecute = false,
				CreateNoWindow = true,
				Verb = "runas"
			};
			psi.Environment["PGPASSWORD"] = sDBPassword;
			psi.EnvironmentVariables["PGPASSFILE"] = "NUL";
			try
			{
				using (Process process = Process.Start(psi))
				{
					process.WaitForExit();
					string stdOut = process.StandardOutput.ReadToEnd();
					string stdErr = process.StandardError.ReadToEnd();
					return process.ExitCode;
				}
			}
			catch (Exception)
			{
				return -1;
			}
		}
		/// <summary>
		/// Restores a custom-format archive with the executable passed in (the caller passes
		/// pg_restore) into an existing database, optionally saving the tool's output to a log
		/// file.
		/// </summary>
		static int BinaryRestoreDatabase(string sFilename, string sPSQLExe, string sHost, string sPort, string sDBUser, string sDBPassword, string sDBName, bool enableLog, string sLogPath)
		{
			// --verbose makes pg_restore report each object on stderr, which becomes the log
			// content.
			string sArguments = "-h " + QuoteArgument(sHost) + " -p " + QuoteArgument(sPort) + " -U " + QuoteArgument(sDBUser) + " -d " + QuoteArgument(sDBName) + " --no-password --verbose " + QuoteArgument(sFilename);

			ProcessStartInfo psi = new ProcessStartInfo
			{
				FileName = sPSQLExe,
				Arguments = sArguments,
				RedirectStandardOutput = true,
				RedirectStandardError = true,
				RedirectStandardInput = true,
				UseShellExecute = false,
				CreateNoWindow = true,
			};

			psi.Environment["PGPASSWORD"] = sDBPassword;
			psi.EnvironmentVariables["PGPASSFILE"] = "NUL";

			try
			{
				using (Process process = Process.Start(psi))
				{
					// Both streams are drained asynchronously while waiting, so a tool that writes
					// a lot of output does not block on a full pipe.
					var stdoutTask = process.StandardOutput.ReadToEndAsync();
					var stderrTask = process.StandardError.ReadToEndAsync();

					process.WaitForExit();

					string stdOut = stdoutTask.Result;
					string stdErr = stderrTask.Result;

					string fullOutput = stdOut + stdErr;
					// The log holds stdout followed by stderr, not interleaved in time; the
					// directory is created if missing and an existing file is overwritten.
					if (enableLog && !string.IsNullOrWhiteSpace(sLogPath))
					{
						var dir = Path.GetDirectoryName(sLogPath);
						if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
							Directory.CreateDirectory(dir);

						File.WriteAllText(sLogPath, fullOutput);
					}

					return process.ExitCode;
				}
			}
			catch (Exception ex)
			{
				// A failure to start or run the tool is logged as the exception text; the return
				// value -1 signals this case.
				if (enableLog && !string.IsNullOrWhiteSpace(sLogPath))
				{
					File.WriteAllText(sLogPath, "Exception: " + ex.ToString());
				}
				return -1;
			}
		}

		/// <summary>
		/// Replays a plain SQL dump through psql -f into an existing database, with the same stream
		/// handling, logging and -1 convention as the binary restore.
		/// </summary>
		static int TextRestoreDatabase(string sFilename, string sPSQLExe, string sHost, string sPort, string sDBUser, string sDBPassword, string sDBName, bool enableLog, string sLogPath)
		{
			// Unlike the binary restore, no --verbose is passed, so the log holds psql's own
			// output and error text.
			string sArguments = "-h " + QuoteArgument(sHost) + " -p " + QuoteArgument(sPort) + " -U " + QuoteArgument(sDBUser) + " -d " + QuoteArgument(sDBName) + " --no-password -f " + QuoteArgument(sFilename);

			ProcessStartInfo psi = new ProcessStartInfo
			{
				FileName = sPSQLExe,
				Arguments = sArguments,
				RedirectStandardOutput = true,
				RedirectStandardError = true,
				UseShellExecute = false,
				CreateNoWindow = true
			};

			psi.Environment["PGPASSWORD"] = sDBPassword;
			psi.EnvironmentVariables["PGPASSFILE"] = "NUL";

			try
			{
				using (Process process = Process.Start(psi))
				{
					var stdOutTask = process.StandardOutput.ReadToEndAsync();
					var stdErrTask = process.StandardError.ReadToEndAsync();

					process.WaitForExit();

					string stdOut = stdOutTask.Result;
					string stdErr = stdErrTask.Result;

					string fullOutput = $"{stdOut}{stdErr}";

					// Only write a log file if requested
					if (enableLog && !string.IsNullOrWhiteSpace(sLogPath))
					{
						var dir = Path.GetDirectoryName(sLogPath);
						if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
							Directory.CreateDirectory(dir);

						File.WriteAllText(sLogPath, fullOutput);
					}

					return process.ExitCode;
				}
			}
			catch (Exception ex)
			{
				if (enableLog && !string.IsNullOrWhiteSpace(sLogPath))
				{
					var dir = Path.GetDirectoryName(sLogPath);
					if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
						Directory.CreateDirectory(dir);

					File.WriteAllText(sLogPath, "Exception during restore:\n" + ex.ToString());
				}
				return -1;
			}
		}

		/// <summary>
		/// Shows a save dialog with a timestamp as the default name and returns the chosen path, or
		/// null on cancel; the caller stores it in BackupSelectedFilePath.
		/// </summary>
		string SaveFile( bool bCheckFileExists, TextBox textbox)
		{
			var dlg = new Microsoft.Win32.SaveFileDialog();
			dlg.Title = "Save file as";
			// The pattern yyyy-MM-dd_HH-mm-ss gives a sortable name with no characters that
			// Windows file names forbid.
			dlg.FileName = DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss"); 
			dlg.Filter = "Bin files (*.bin)|*.bin|Dump files (*.dump)|*.dump|All files (*.*)|*.*";
			// FilterIndex is 1-based: BINARY preselects *.bin (1) and TEXT preselects *.dump (2).
			dlg.FilterIndex = backupMode == BackUpMode.BINARY ? 1 : 2;
			dlg.RestoreDirectory = true;
			dlg.CheckFileExists = false;
			dlg.OverwritePrompt = true;
			// With AddExtension false the name is used exactly as typed, so the timestamp default
			// is saved with no extension.
			dlg.AddExtension = false;

			if (dlg.ShowDialog() == true)
			{
				string path = dlg.FileName;
				textbox.Text = this.BackupSelectedFilePath;
				return path;
			}

			return null;
		}

		/// <summary>
		/// Open dialog for the restore file; it returns the chosen name or null, and the caller
		/// writes it into RestoreSelectedFilePath.
		/// </summary>
		string OpenFile(bool bCheckFileExists, TextBox textbox)
		{
			Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();

			dlg.Title = "Select a file";
			dlg.Filter = "Bin files (*.bin)|*.bin|Dump files (*.dump)|*.dump|All files (*.*)|*.*";
			// 3 selects the third pair in the filter string, "All files".
			dlg.FilterIndex = 3; // all files by default
			dlg.RestoreDirectory = true;
			dlg.CheckFileExists = bCheckFileExists;
			if (dlg.ShowDialog() == true)
			{
				textbox.Text = this.RestoreSelectedFilePath;
				return dlg.FileName;
			}
			return null;
		}

		/// <summary>
		/// Uses a save dialog because the restore log is a new file to be written, not an existing
		/// one to read.
		/// </summary>
		string OpenFileLog(bool bCheckFileExists, TextBox textbox)
		{
			Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();

			dlg.Title = "Save file as";
			dlg.Filter = "Log files (*.log)|*.log|Text files (*.txt)|*.txt|All files (*.*)|*.*";
			dlg.FilterIndex = 1; 
			dlg.RestoreDirectory = true;
			dlg.CheckFileExists = false;
			
			dlg.OverwritePrompt = true;
			// With the *.log filter preselected, a typed name without an extension gets ".log"
			// appended.
			dlg.AddExtension = true;
			
			if (dlg.ShowDialog() == true)
			{
				textbox.Text = this.RestoreLogFilePath;
				return dlg.FileName;
			}
			return null;
		}

		/// <summary>
		/// Passes the result to BackupSelectedFilePath only when a path was chosen, so cancelling
		/// keeps the previous selection.
		/// </summary>
		void BackupBrowseButton_Click(object sender, RoutedEventArgs e)
		{
			string sFilePath = SaveFile(false, this.BackupFilePathTextBox);
			if (sFilePath != null)
			{
				this.BackupSelectedFilePath = sFilePath;
			}
		}

		/// <summary>
		/// Validates and confirms a new admin password, resets it through the library call on a
		/// worker thread, then reports success or the joined error messages.
		/// </summary>
		async void ResetPasswordButton_Click(object sender, RoutedEventArgs e)
		{
			// Both entries are trimmed before comparing, so leading or trailing spaces are never
			// part of the new password.
			string pw = this.PB_AdminNewPassword.Password.Trim();
			string pwRetype = this.PB_AdminRetypeNewPassword.Password.Trim();
			string title = "Reset admin password";

			if (IXVELIO.DataTypeHandle.StringExtensions.IsNullOrEmpty(pw))
			{
				MessageBox.Show(this, "Please enter the new admin password", title, MessageBoxButton.OK, MessageBoxImage.Error);
				return;
			}
			if (string.Equals(pw, pwRetype) == false)
			{
				MessageBox.Show(this, "Re-type new admin password is not matched with new admin password", title, MessageBoxButton.OK, MessageBoxImage.Error);
				return;
			}

			// Anything but OK, including closing the box, cancels the reset.
			if (MessageBox.Show(this, "Are you sure to reset admin password?", title, MessageBoxButton.OKCancel, MessageBoxImage.Question) != MessageBoxResult.OK)
			{
				return;
			}

			this.PerformingAction.IsDoingAction = true;
			PerformingAction.ActionText = "Resetting admin password ...";

			IrisWebServerLibrary.UsersManagement.PasswordReset.AdminPasswordResetResult result = null;
			// The library call runs off the UI thread; if it throws, the exception surfaces at
			// this await and the overlay reset at the end does not run.
			await Task.Run(() =>
			{
				result = IrisWebServerLibrary.UsersManagement.PasswordReset.ResetAdminPassword(pw);
			});

			string error = null;
			// A null result gets a generic error; a failure with no messages leaves error null, so
			// only the heading line is shown.
			if (result == null)
			{
				error = "Fail to reset admin password";
			}
			else if (result.Success == false)
			{
				if (result.ErrMsgs.IsNullOrEmpty() == false)
				{
					error = result.ErrMsgs.sJoin(Environment.NewLine);
				}
			}
			if (result != null && result.Success)
			{
				MessageBox.Show(this, "Admin password has been reset successfully", title, MessageBoxButton.OK, MessageBoxImage.Information);
				this.PB_AdminNewPassword.Password = null;
				this.PB_AdminRetypeNewPassword.Password = null;
			}
			else
			{
				MessageBox.Show(this, "Fail to reset admin password" + Environment.NewLine + error, title, MessageBoxButton.OK, MessageBoxImage.Error);
			}

			PerformingAction = new PerformAction();
		}

		/// <summary>
		/// Same flow as the admin reset, but for the database password through
		/// MainController.ResetDatabasePassword.
		/// </summary>
		async void ResetDbPasswordButton_Click(object sender, RoutedEventArgs e)
		{
			string pw = this.PB_DbNewPassword.Password.Trim();
			string pwRetype = this.PB_DbRetypeNewPassword.Password.Trim();
			string title = "Reset database password";
			if (IXVELIO.DataTypeHandle.StringExtensions.IsNullOrEmpty(pw))
			{
				MessageBox.Show(this, "Please enter the new password", title, MessageBoxButton.OK, MessageBoxImage.Error);
				return;
			}
			if (string.Equals(pw, pwRetype) == false)
			{
				MessageBox.Show(this, "Re-type new password is not matched with new password", title, MessageBoxButton.OK, MessageBoxImage.Error);
				return;
			}

			if (MessageBox.Show(this, "Are you sure to reset database password?", title, MessageBoxButton.OKCancel, MessageBoxImage.Question) != MessageBoxResult.OK)
			{
				return;
			}

			this.PerformingAction.IsDoingAction = true;
			this.PerformingAction.ActionText = "Resetting database password ...";

			MainController.ResetDatabasePasswordResult result = null;
			// Task.Run with an async lambda returns the inner task, so this await completes only
			// after ResetDatabasePassword has finished and result is set.
			await Task.Run(async () =>
			{
				result = await Singleton<MainController>.Instance.ResetDatabasePassword(pw);
			});

			string error = null;
			if (result == null)
			{
				error = "Fail to reset database password";
			}
			else if (result.Success == false)
			{
				if (result.ErrMsgs.IsNullOrEmpty() == false)
				{
					error = result.ErrMsgs.sJoin(Environment.NewLine);
				}
			}
			if (result != null && result.Success)
			{
				MessageBox.Show(this, "Database password has been reset successfully", title, MessageBoxButton.OK, MessageBoxImage.Information);
				this.PB_DbNewPassword.Password = null;
				this.PB_DbRetypeNewPassword.Password = null;
			}
			else
			{
				MessageBox.Show(this, "Fail to reset database password" + Environment.NewLine + error, title, MessageBoxButton.OK, MessageBoxImage.Error);
			}

			PerformingAction = new PerformAction();
		}

		/// <summary>
		/// Writes one comma-separated line per entry: user, IP address, time, level, text, then
		/// "appID v.appVersion"; an existing file is overwritten.
		/// </summary>
		void WriteLog(string sLogFilePath, List<IrisWebServerLibrary.Logs.Logs.LogEntry> logEntries)
		{
			// Each line is flushed as it is written, so a later exception still leaves the earlier
			// lines in the file.
			using (StreamWriter writer = new StreamWriter(sLogFilePath))
			{
				foreach (IrisWebServerLibrary.Logs.Logs.LogEntry log in logEntries)
				{

					StringBuilder logStringBuilder = new StringBuilder();
					logStringBuilder.Append(log.user);
					logStringBuilder.Append(", ");
					logStringBuilder.Append(log.ipAddress);
					logStringBuilder.Append(", ");

					// FullDateTimePattern follows the current culture, so the time text in the
					// file depends on the machine's regional settings.
					var dateFormat = CultureInfo.CurrentCulture.DateTimeFormat.FullDateTimePattern;
					logStringBuilder.Append(log.logTime.ToString(dateFormat));
					logStringBuilder.Append(", ");
					logStringBuilder.Append(log.logLevel);
					logStringBuilder.Append(", ");
					logStringBuilder.Append(log.logText);
					logStringBuilder.Append(", ");
					// Produces, for example, "Player v.2.1" when appID is "Player" and appVersion
					// is "2.1".
					logStringBuilder.Append(log.appID + " v." + log.appVersion);
					
					writer.WriteLine(logStringBuilder.ToString());
					writer.Flush();
				}
			}
		}

		/// <summary>
		/// Writes the grid's current entries to the given file with a message for each outcome; it
		/// depends on UpdateButton_Click having filled the grid with a List.
		/// </summary>
		void WriteLog(string sLogFile)
		{
			if (!string.IsNullOrEmpty(sLogFile))
			{
				if (this.dataGridLogs.ItemsSource != null)
				{
					// The as-cast yields null for any ItemsSource that is not this exact List
					// type, which is reported the same as no logs generated.
					List<IrisWebServerLibrary.Logs.Logs.LogEntry> logs = this.dataGridLogs.ItemsSource as List<IrisWebServerLibrary.Logs.Logs.LogEntry>;
					if (logs != null)
					{
						try
						{
							if (logs.Count > 0)
							{
								WriteLog(sLogFile, logs);
								MessageBox.Show(this, "Log file was successfully written", "Generate Log File", MessageBoxButton.OK, MessageBoxImage.Information);
							}
							else
							{
								MessageBox.Show(this, "There are no log entries between the selected dates", "Generate Log File", MessageBoxButton.OK, MessageBoxImage.Information);
							}
						}
						catch (Exception exception)
						{
							MessageBox.Show(this, "Failed to write log file due to error " + exception.Message, "Generate Log File", MessageBoxButton.OK, MessageBoxImage.Error);
						}
					}
					else
					{
						MessageBox.Show(this, "Please generate the logs first by clicking Update button", "Generate Log File", MessageBoxButton.OK, MessageBoxImage.Error);
						return;
					}
				}
				else
				{
					MessageBox.Show(this, "Please generate the logs first by clicking Update button", "Generate Log File", MessageBoxButton.OK, MessageBoxImage.Error);
					return;
				}
			}
			else
			{
				MessageBox.Show(this, "Please specify log file destination", "Generate Log File", MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}
		/// <summary>
		/// Checks that the grid already holds entries before asking for a destination, so the user
		/// is not prompted for a file that would stay empty.
		/// </summary>
		void LogFileLocationButton_Click(object sender, RoutedEventArgs e)
		{
			if (this.dataGridLogs.ItemsSource == null)
			{
				MessageBox.Show(this, "Please generate the logs first by clicking Update button", "Generate Log File", MessageBoxButton.OK, MessageBoxImage.Error);
				return;
			}
			List<IrisWebServerLibrary.Logs.Logs.LogEntry> logs = this.dataGridLogs.ItemsSource as List<IrisWebServerLibrary.Logs.Logs.LogEntry>;
			if (logs == null || logs.Count == 0)
			{
				MessageBox.Show(this, "There are no log entries between the selected dates", "Generate Log File", MessageBoxButton.OK, MessageBoxImage.Information);
				return;
			}

			Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog();
			saveFileDialog.FileName = "";
			saveFileDialog.DefaultExt = ".log";
			saveFileDialog.Filter = "Log Files (.log)|*.log|All files (*.*)|*.*";

			// GetValueOrDefault treats a null dialog result like Cancel.
			bool? result = saveFileDialog.ShowDialogSafe(null, null);
			if (result.GetValueOrDefault())
			{
				logFilePath = saveFileDialog.FileName;

				WriteLog(logFilePath);
			}
		}
		/// <summary>
		/// Loads server log entries between the two bound dates into the grid on the UI thread and
		/// marks logs as generated.
		/// </summary>
		void UpdateButton_Click(object sender, RoutedEventArgs e)
		{
			var timeSpan = logEndDate - logStartDate; ;
			// Exactly 30 days passes, and 30 days plus one minute gives about 30.0007 and is
			// rejected; an end date before the start gives a negative span, which passes this
			// check.
			if (timeSpan.TotalDays > 30)
			{
				MessageBox.Show(this, "The date range is too great. Please select a date range within 30 days", "Generate Log File", MessageBoxButton.OK, MessageBoxImage.Error);
				return;
			}
			// The result is read without a null check, so GetLogs is expected to always return an
			// object.
			IrisWebServerLibrary.Logs.Logs.GetLogsResult result = IrisWebServerLibrary.Logs.Logs.GetLogs(logStartDate, logEndDate);
			if (result.Success)
			{
				this.dataGridLogs.ItemsSource = result.logs;
				logGenerated = true;
			}
			else
			{
				MessageBox.Show(this, "Cannot access logs due to error " + result.ErrMsgs?.sJoin(Environment.NewLine), "Generate Log File", MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}
		#endregion

		#region INotifyPropertyChanged

		/// <summary>
		/// Change notification for the window's own bound properties; the overloads work as in
		/// PerformAction, with the property name filled in through CallerMemberName.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;
		protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
		{
			PropertyChanged?.Invoke(this, eventArgs);
		}

		protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
		}

		#endregion
	}
}
