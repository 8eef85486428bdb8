/*
 * Keeps an annotation project's QC result form and its status settings in step with the project
 * manager's login state. On each login change it checks whether the form schema is supported, then
 * loads the active form and the status settings in parallel, asking the API first and falling back
 * to the database. After that it starts or stops a background poll that refreshes the form once a
 * minute. Forms arrive as zip bytes and are extracted into a temp folder; a zip embedded in the
 * assembly serves as the built-in form when no server form applies. Listeners learn of changes
 * through property-change notifications.
 */
using System;

using System.Collections.Generic;
using System.IO;

using System.Threading.Tasks;

using System.ComponentModel;
using System.Linq;

using IXVELIO;
using IrisDB;
using static IrisDB.cPostGresDatabase;

using CommonControls.Code.MainPlayer.ApplicationSettings;

using CommonControls;
using CommonControls.Code.MainPlayer.Database;

using Code = CommonControls.Code;

using Ionic.Zip;

using IXVELIO.DataTypeHandle;

namespace CommonControls.Code.MainPlayer.AnnotationProject.QCResultManager
{
  public class QCResultManager : IXVELIO.Object.ObjectWithApplyDefaultValue
  {
    AnnotationProjectManager apm;
    static string _BaseTempDir = null;
    /// <summary>
    /// The path is built once, but the folder is re-created on every get, so a deleted temp root
    /// comes back the next time it is read.
    /// </summary>
    static string BaseTempDir
    {
      get
      {
        if (_BaseTempDir == null)
        {
          _BaseTempDir = Path.Combine(Config.Paths.AppTempDirectory, "QCResult");
        }
        IXVELIO.IO.DirectoryHelper.CreateDirectoryIfNotExist(_BaseTempDir);

        return _BaseTempDir;
      }
    }
    static string _FormTempDir = null;
    /// <summary>
    /// This folder holds the server form; it is wiped and re-extracted each time a newer form is
    /// applied.
    /// </summary>
    static string FormTempDir
    {
      get
      {
        if (_FormTempDir == null)
        {
          _FormTempDir = Path.Combine(BaseTempDir, "Form");
        }
        return _FormTempDir;
      }
    }

    static string _FormBuiltInTempDir = null;
    /// <summary>
    /// Unlike FormTempDir, this folder is extracted only when it is missing, so its contents
    /// persist across calls.
    /// </summary>
    static string FormBuiltInTempDir
    {
      get
      {
        if (_FormBuiltInTempDir == null)
        {
          _FormBuiltInTempDir = Path.Combine(BaseTempDir, "Form_BuiltIn");
        }
        return _FormBuiltInTempDir;
      }
    }

    bool _SchemaSupported = false;
    /// <summary>
    /// Decides whether polling starts at login and whether a server form is requested at all; the
    /// built-in form is used otherwise.
    /// </summary>
    bool SchemaSupported
    {
      get
      {
        return _SchemaSupported;
      }
      set
      {
        if (_SchemaSupported == value)
          return;

        _SchemaSupported = value;
        OnPropertyChanged("SchemaSupported");
      }
    }

    QCResult_Settings _Settings = null;
    /// <summary>
    /// This will load the settings for QC Result screen. E.g. What is the colorings
    /// </summary>
    public QCResult_Settings Settings
    {
      get
      {
        return _Settings;
      }
      set
      {
        if (object.Equals(_Settings, value))
          return;

        _Settings = value;
        OnPropertyChanged("Settings");
      }
    }

    QCResult_Form _currentForm = null;
    public QCResult_Form currentForm
    {
      get
      {
        return _currentForm;
      }
      set
      {
        if (object.Equals(_currentForm, value))
          return;

        _currentForm = value;
        OnPropertyChanged("currentForm");
      }
    }

    public class QCResult_Form
    {
      public QCResult_Form_Data data;

      public string extractTempDir;
    }

    public class QCResult_Settings
    {
      /// <summary>
      /// These three defaults stay in place whenever the API or database returns a null or empty
      /// status list. Colors are hex strings with no leading '#', and the first entry has no
      /// background color.
      /// </summary>
      public List<QCResult_Status_Data> qcResultStatusList = new List<QCResult_Status_Data>()
      {
        new QCResult_Status_Data()
        {
          value = 0,
          description = "Incomplete"
        },
        new QCResult_Status_Data()
        {
          value = 1,
          description = "Pass",
          backgroundColor = "3baa3b"
        },
        new QCResult_Status_Data()
        {
          value = 2,
          description = "Fail",
          backgroundColor = "bc1c1c"
        }
      };

      /// <summary>
      /// Returns null when the list is null or empty or no entry matches; with the defaults, a
      /// value of 3 gives null.
      /// </summary>
      public QCResult_Status_Data Get_QCResult_Status_ByValue(short value)
      {
        if (qcResultStatusList.IsNullOrEmpty())
        {
          return null;
        }

        return qcResultStatusList
          .FirstOrDefault(q => q.value == value);
      }
    }

    public class QCResult_GetSettings_Result
    {
      public bool Success { get; set; }
      public string ErrMsg { get; set; }

      public QCResult_Settings Settings { get; set; }
    }

    public class QCResult_GetStatusList_Result
    {
      public bool Success { get; set; }
      public string ErrMsg { get; set; }

      public List<QCResult_Status_Data> StatusList { get; set; }
    }

    public QCResultManager(AnnotationProjectManager in_apm)
    {
      apm = in_apm;
      // Removing before adding means this instance's handler is never attached twice.
      apm.PropertyChanged -= Apm_PropertyChanged;
      apm.PropertyChanged += Apm_PropertyChanged;
    }

    /// <summary>
    /// Only IsLogin changes are acted on. The schema check is awaited first because
    /// ReadQCResultFormFromServer branches on SchemaSupported. Both login and logout actions are
    /// then called, and each returns early unless IsLogin matches its case, so only one of them
    /// does anything.
    /// </summary>
    private async void Apm_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName == nameof(AnnotationProjectManager.IsLogin))
      {
        await CheckSchemaSupported();

        await Task.WhenAll(
          ReadQCResultFormFromServer(),
          ReadQCResultSettingsFromServer()
        );

        DoActionWhenLogin();

        DoActionWhenLogout();
        return;
      }
    }

    BackgroundWorker bw_DetechChanges;
    /// <summary>
    /// Poll interval in milliseconds, one minute.
    /// </summary>
    const int DetechChanges_Interval = 60000;

    private async Task CheckSchemaSupported()
    {
      if (!apm.IsLogin)
        return;

      // A successful API answer is enough to mark the schema supported. If the api or its
      // controller is null, task is null and the database is asked instead.
      var task = Code.MainPlayer.Data.AXPlayerController.Instance(null, false, null).api?.QcResultForm?.GetActiveQcResultForm(null, true);
      var res = task == null ? null : await task;
      if (res?.APIResponse != null && res.APIResponse.Status == Code.API.Data.APIResponse.eStatus.SUCCESS)
      {
        SchemaSupported = true;
        return;
      }


      // Database errors are ignored, so SchemaSupported keeps its previous value when the query
      // fails.
      apm.DoAction(
        adb =>
        {
          SchemaSupported = adb.db.QCResult_Form_SchemaSupported();
        },
        ex =>
        {
          //No action
        },
        null,
        null,
        ex =>
        {
          //No action
        });
    }

    private void DoActionWhenLogin()
    {
      if (!apm.IsLogin)
        return;

      // CancelAsync only sets a flag, which an old loop notices after its current sleep ends. The
      // reference is dropped so a fresh worker can replace it.
      if (bw_DetechChanges != null)
      {
        bw_DetechChanges.CancelAsync();
      }
      bw_DetechChanges = null;

      if (!SchemaSupported)
        return;



      bw_DetechChanges = new BackgroundWorker()
      {
        WorkerSupportsCancellation = true
      };
      // Each pass sleeps, leaves on logout, then fetches the form. Cancellation is checked before
      // the fetch, before the database query and again before applying the result. Exceptions are
      // swallowed so a failed pass does not end the loop.
      bw_DetechChanges.DoWork += async (bw_sender, bw_e) =>
      {
        while (true)
        {
          System.Threading.Thread.Sleep(DetechChanges_Interval);

          if (!apm.IsLogin)
            return;

          try
          {
            var bw_s = bw_sender as BackgroundWorker;

            if (bw_s.CancellationPending)
              break;

            QCResult_Form_Data latestData = null;

            // The current form's data is passed along so the server request can refer to the form
            // already held.
            var res = await GetQCResultForm_ForIris(currentForm?.data);
            if (res.success)
            {
              latestData = res.qcResultForm;
            }
            else
            {
              // The poll opens its own database instance and disposes it with using, instead of
              // going through the shared connection.
              using (var db = apm.getDbNewInstance())
              {
                if (bw_s.CancellationPending)
                  break;

                latestData = db.QCResult_GetForm(currentForm?.data);

                db?.CloseConnection();
              }
            }

            if (bw_s.CancellationPending)
              break;

            // The new form is applied only when it is newer; a null or unchanged result leaves
            // currentForm alone.
            QCResult_Form_Data_To_CurrentQCResultForm(latestData);
          }
          catch(Exception) {}
        }
      };
      bw_DetechChanges.RunWorkerAsync();
    }

    private void DoActionWhenLogout()
    {
      if (apm.IsLogin)
        return;

      if (bw_DetechChanges != null)
      {
        bw_DetechChanges.CancelAsync();                
      }
      bw_DetechChanges = null;
    }

    /// <summary>
    /// Upadte your currentForm
    /// </summary>
    /// <param name="data"></param>
    /// <returns>Have new set?</returns>
    private bool QCResult_Form_Data_To_CurrentQCResultForm(QCResult_Form_Data data)
    {
      // A null result means nothing was fetched, so the current form is kept.
      if (data == null)
      {
        return false;
      }

      // A form flagged as default is never extracted from its bytes; the embedded zip is used
      // instead.
      if (data.is_default == true)
      {
        return UseBuiltInForm();
      }

      // Equal non-null timestamps count as unchanged; for example, two fetches both stamped with
      // the same last_updated_at return false and skip extraction.
      if (currentForm?.data?.last_updated_at != null && data.last_updated_at == currentForm.data.last_updated_at)
      {
        //no change
        return false;
      }

      try
      {
        // The whole folder is removed first so no files from the previous form survive next to the
        // new one.
        var tempDir = FormTempDir;
        if (Directory.Exists(tempDir))
        {
          Directory.Delete(tempDir, true);
        }

        using (var ms = new MemoryStream(data.data))
        using (var zip = ZipFile.Read(ms))
        {
          // Every entry is checked before anything is written. An entry such as "../x" throws, the
          // catch returns false and currentForm is not replaced, although the old folder has
          // already been deleted.
          EnsureEntriesStayInside(zip, tempDir);
          zip.ExtractAll(tempDir, ExtractExistingFileAction.OverwriteSilently);
        }

        currentForm = new QCResult_Form()
        {
          extractTempDir = tempDir,
          data = data
        };
        return true;
      }
      catch(Exception) {}
      return false;
    }

    private static void EnsureEntriesStayInside(ZipFile zip, string targetDir)
    {
      // Trimming separators and then adding exactly one makes the prefix match only paths under
      // the folder; a sibling such as "Form_BuiltIn" does not match "Form\". The comparison
      // ignores case.
      var baseFull = Path.GetFullPath(targetDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
      var basePrefix = baseFull + Path.DirectorySeparatorChar;
      foreach (var entry in zip)
      {
        var entryFull = Path.GetFullPath(Path.Combine(baseFull, entry.FileName));
        if (!entryFull.StartsWith(basePrefix, StringComparison.OrdinalIgnoreCase))
        {
          throw new InvalidDataException("Invalid entry path in form archive: " + entry.FileName);
        }
      }
    }

    /// <summary>
    /// Swaps in the built-in form and returns true, or returns false when the current form already
    /// has no id, which is how the built-in form is built, or when loading fails.
    /// </summary>
    private bool UseBuiltInForm()
    {
      try
      {
        if (currentForm != null && currentForm.data?.id == null)
        {
          //If existing is built in
          return false;
        }

        var tempDir = FormBuiltInTempDir;

        var _currentForm = new QCResult_Form()
        {
          data = new QCResult_Form_Data()
          {
            is_default = true
          }
        };
        
        // The embedded zip is read only when the folder is missing. In that case it is read twice,
        // once to extract and once to keep its bytes. When the folder already exists, data.data
        // stays null.
        if (!Directory.Exists(tempDir))
        {
          var assembly = System.Reflection.Assembly.GetExecutingAssembly();
          // The resource name is the executing assembly's name followed by the fixed path of the
          // embedded form zip.
          var resourceName = $"{assembly.GetName().Name}.resources.QcResult.QCResultForm.zip";

          //extract
          using (var stream = assembly.GetManifestResourceStream(resourceName))
          using (ZipFile zip = ZipFile.Read(stream))
          {
            zip.ExtractAll(tempDir, ExtractExistingFileAction.OverwriteSilently);
          }

          //Byte array
          using (var stream = assembly.GetManifestResourceStream(resourceName))
          using (var ms = new MemoryStream())
          {
            stream.CopyTo(ms);

            _currentForm.data.data = ms.ToArray();
          }
        }

        _currentForm.extractTempDir = tempDir;

        currentForm = _currentForm;
        return true;
      }
      catch(Exception) {}
      return false;
    }
    
    /// <summary>
    /// Settings from the API replace the current ones, keeping the default statuses if the list is
    /// empty. If the API fails, the database is tried, and a failure there leaves Settings
    /// unchanged.
    /// </summary>
    private async Task ReadQCResultSettingsFromServer()
    {
      if (!apm.IsLogin)
      {
        Settings = null;
        return;
      }

      var task = Code.MainPlayer.Data.AXPlayerController.Instance(null, false, null).api?.QcResultStatusList?.GetQcResultStatusList();
      var res = task == null ? null : await task;
      if (res?.APIResponse != null && res.APIResponse.Status == Code.API.Data.APIResponse.eStatus.SUCCESS)
      {
        QCResult_Settings _settings = new QCResult_Settings();

        var qcResultStatusList = res.APIResponse.data?.datas;
        if (!qcResultStatusList.IsNullOrEmpty())
        {
          _settings.qcResultStatusList = qcResultStatusList;
        }

        Settings = _settings;
        return;
      }

      var result = GetQCResultSettings();
      if (result.Success)
      {
        Settings = result.Settings;
      }
    }

    /// <summary>
    /// Logging out clears the form. Without schema support the built-in form is used. Otherwise the
    /// API is tried first, then the shared database through DoAction.
    /// </summary>
    private async Task ReadQCResultFormFromServer()
    {
      if (!apm.IsLogin)
      {
        currentForm = null;
        return;
      }
      if (!SchemaSupported)
      {
        UseBuiltInForm();
        return;
      }



      bool success = false;

      var result = await GetQCResultForm_ForIris();
      if (result.success)
      {
        var data = result.qcResultForm;
        success = QCResult_Form_Data_To_CurrentQCResultForm(data);
      }
      else
      {
        var db = apm.dbAndIsLogin;
        if (db != null) {

          apm.DoAction(
            adb =>
            {
              QCResult_Form_Data data = adb.db.QCResult_GetForm(null);
              success = QCResult_Form_Data_To_CurrentQCResultForm(data);
            },
            null,
            null,
            null,
            null,
            false,
            db);

        }
      }

      // Any false result from the steps above falls back to the built-in form.
      if (!success)
      {
        UseBuiltInForm();
      }

      // Raised unconditionally so listeners refresh even when the setter saw no change.
      OnPropertyChanged("currentForm");
    }

    /// <summary>
    /// Needs a logged-in database connection; otherwise the exception text becomes ErrMsg and
    /// Success stays false.
    /// </summary>
    public QCResult_GetSettings_Result GetQCResultSettings()
    {
      var output = new QCResult_GetSettings_Result();

      try
      {
        var db = apm.dbAndIsLogin;
        if (db == null)
        {
          throw new Exception("You haven't signed in / No database connection.");
        }
      
        output = GetQCResultSettings(db);
        return output;
      }
      catch(Exception ex) {
        output.ErrMsg = ex.Message;
      }
      return output;
    }

    /// <summary>
    /// Any status-list error is rethrown so its message ends up in ErrMsg. An empty list keeps the
    /// default statuses.
    /// </summary>
    public static QCResult_GetSettings_Result GetQCResultSettings(Database.cPostGresDatabase db)
    {
      QCResult_GetSettings_Result output = new QCResult_GetSettings_Result();
      try
      {
        QCResult_Settings _settings = new QCResult_Settings();

        var result = GetQCResultStatusList(db);
        if (!result.Success)
        {
          throw new Exception(result.ErrMsg);
        }

        if (!result.StatusList.IsNullOrEmpty())
        {
          _settings.qcResultStatusList = result.StatusList;
        }

        output.Settings = _settings;
        output.Success = true;
      }
      catch (Exception ex)
      {
        output.ErrMsg = ex.Message;
      }
      return output;
    }

    /// <summary>
    /// Runs the blocking database call on the thread pool so the caller can await it.
    /// </summary>
    public async Task<QCResult_GetSettings_Result> GetQCResultSettingsAsync()
    {
      return await Task.Run(() =>
      {
        return GetQCResultSettings();
      });
    }

    public QCResult_GetStatusList_Result GetQCResultStatusList()
    {
      var output = new QCResult_GetStatusList_Result();

      try
      {
        var db = apm.dbAndIsLogin;
        if (db == null)
        {
          throw new Exception("You haven't signed in / No database connection.");
        }

        output = GetQCResultStatusList(db);
        return output;
      }
      catch (Exception ex)
      {
        output.ErrMsg = ex.Message;
      }
      return output;
    }

    /// <summary>
    /// Success is set even when the query returns null or an empty list; only a thrown exception
    /// leaves it false.
    /// </summary>
    public static QCResult_GetStatusList_Result GetQCResultStatusList(Database.cPostGresDatabase db)
    {
      var output = new QCResult_GetStatusList_Result();
      try
      {
        output.StatusList = db.QCReport_GetStatusList();

        output.Success = true;
      }
      catch (Exception ex)
      {
        output.ErrMsg = ex.Message;
      }
      return output;
    }

    /// <summary>
    /// Runs the blocking database call on the thread pool so the caller can await it.
    /// </summary>
    public async Task<QCResult_GetStatusList_Result> GetQCResultStatusListAsync()
    {
      return await Task.Run(() =>
      {
        return GetQCResultStatusList();
      });
    }

    public class GetQCResultForm_ForIris_Result
    {
      public bool success;
      public Code.API.Controllers.QcResultFormController.GetActiveQcResultForm_APIResult rawResponse;

      public QCResult_Form_Data qcResultForm;
    }
    /// <summary>
    /// success stays false when the API or controller is unavailable, the response is null or its
    /// status is not SUCCESS. The raw response is kept in every case except when no request was
    /// made. A success with null data leads the caller to keep its current form.
    /// </summary>
    private async Task<GetQCResultForm_ForIris_Result> GetQCResultForm_ForIris(QCResult_Form_Data lastFetchFormData = null)
    {
      var frs = new GetQCResultForm_ForIris_Result();

      var task = Code.MainPlayer.Data.AXPlayerController.Instance(null, false, null).api?.QcResultForm?.GetActiveQcResultForm(lastFetchFormData, false);
      var res = task == null ? null : await task;
      frs.rawResponse = res;

      if (res == null)
      {
        return frs;
      }

      if (res.APIResponse == null || res.APIResponse.Status != Code.API.Data.APIResponse.eStatus.SUCCESS)
      {
        return frs;
      }

      frs.success = true;
      frs.qcResultForm = res.APIResponse?.data;

      return frs;
    }
  }
}
