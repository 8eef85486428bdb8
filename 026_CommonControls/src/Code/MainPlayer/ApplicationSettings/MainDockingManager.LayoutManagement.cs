/*
 * Manages the docking layouts of the main player's AvalonDock manager: it creates dock panels,
 * applies layout XML to the live dock, and keeps a folder of named local .layout files with save,
 * rename, delete, import and export. Saved layouts wrap the XML from Serialize in a
 * DockingLayoutData.JsonData, and every apply path ends in ApplyLayoutFromXML. ApplyLayoutFromXML
 * runs under a modal loading window and unhooks each entry of appDockPanels from its live
 * anchorable before LoadWithXml, then hooks it up again afterwards. The local and
 * system-predefined lists are built lazily from folder scans, and the local list is kept in step
 * as files are written. Online import turns files into OnlineDockingLayoutData records, optionally
 * assigns them to the user's groups, and passes them to the annotation project's layout manager.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using System.Linq;
using IXVELIO.IO;
using System.Windows.Markup;
using System.Windows;
using Xceed.Wpf.AvalonDock.Layout;
using Xceed.Wpf.AvalonDock;
using IXVELIO.DataTypeHandle;
using CommonControls.Code.MainPlayer.DataTypeHandle;
using Microsoft.WindowsAPICodePack.Dialogs;
using Microsoft.Win32;
using CommonControls.Code.MainPlayer.Data;
using IXVELIO.ProgramPattern;
using CommonControls.Code.MainPlayer.Applications;
using Xceed.Wpf.AvalonDock.Controls;
using CommonControls.Code.MainPlayer.AnnotationProject;
using CommonControls;
using CommonControls.Controls.MainPlayer.AnnotationProject;
using CommonControls.Controls.MainPlayer.AnnotationProject.SelectFromGroupsForCurrentLoginUser;
using CommonClass.Applications;
using System.Collections;
using System.Text.RegularExpressions;
using CommonControls.Controls.CustomMessageBox;
using CommonControls.resources;

namespace CommonControls.Code.MainPlayer.ApplicationSettings
{
    /// <summary>
    /// Notes:
    ///     1) When adding new docking panel, we need to check if the changes can be saved in docking layout file
    ///     (Control Panel > Settings > Theme), and then check if the menu item can be toggled correctly after
    ///     changing/loading new docking layout file (Control Panel > Settings > Theme).
    ///     2) Creating new panels must be called on main thread.
    /// </summary>
    public partial class MainDockingManager : INotifyPropertyChanged
    {
        // ***********************************
        // Docking layout utilities
        // ***********************************

        #region dockingLayoutUtilities


        /*
         * Built-in methods to create new panel with specified conditions
         */
        public class WrapperPanel
        {
            public const string ContentID = "77765ece-22ad-487d-b242-a0ee35ac46b8";
            /// <summary>
            /// Template for a floating window holding one anchorable pane; {0} is meant to be
            /// filled with the pane Id by string.Format, and the size comes from
            /// DefaultFloatingWindowSize, so the attributes read FloatingWidth="381"
            /// FloatingHeight="369".
            /// </summary>
            public static string LayoutFloatingWindowXML = @"
                <LayoutFloatingWindow>
                    <RootPanel Orientation=""Horizontal"">
                        <LayoutAnchorablePane Id=""{0}"" FloatingWidth=""" + DefaultFloatingWindowSize.Width.ToString() + @""" FloatingHeight=""" + DefaultFloatingWindowSize.Height.ToString() + @"""/>
                    </RootPanel>
                </LayoutFloatingWindow>";
        }

        /// <summary>
        /// Width and height given to every panel made by CreatePanel when it floats, and baked into
        /// LayoutFloatingWindowXML when that string is first initialised.
        /// </summary>
        static public Size DefaultFloatingWindowSize = new Size(381, 369);

        

        /// <summary>
        /// Persisted panels are keyed by contentID, so an empty ID gives null instead of a panel
        /// that could never be matched again after a layout load.
        /// </summary>
        public AppDockPanel CreatePersistPanel(string contentID, FrameworkElement control, Action<AppDockPanel> createdCallback = null, LicenseFlag? licenseFlag = null, AppDockPanel.InitialOptions initialOptions = null, AppDockPanel.DynamicPanelType? dynamicPanelType = null)
        {
            if (contentID.IsNullOrEmpty()) return null;

            return CreatePanel(control, createdCallback, licenseFlag, contentID, initialOptions, dynamicPanelType);
        }



         /// <summary>
         /// When contentID is non-empty the panel is persisted and reused by ID; otherwise a fresh
         /// closable panel is made on every call.
         /// </summary>
         public AppDockPanel CreatePanel(FrameworkElement control, Action<AppDockPanel> controlAttachedCallback = null, LicenseFlag? licenseFlag = null, string contentID = null, AppDockPanel.InitialOptions initialOptions = null, AppDockPanel.DynamicPanelType? dynamicPanelType = null)
        {
            bool usePersistMode = !contentID.IsNullOrEmpty();

            if (usePersistMode)
            {
                // Looks up an existing panel by ContentId so that calling again with the same ID,
                // for example after a layout load has recreated its anchorable, reattaches the new
                // control instead of adding a duplicate.
                AppDockPanel renamed = appDockPanels.FirstOrDefault((AppDockPanel a) => a.layoutAnchorable != null && a.layoutAnchorable.ContentId == contentID);

                if (renamed != null)
                {
                    // A panel can exist with no live anchorable, for instance right after
                    // ApplyLayoutFromXML cleared it, so it is resolved before the control is
                    // attached.
                    if (renamed.actualLayoutAnchorable == null) SetActualLayoutAnchorable(renamed);

                    AttachControlToAppDockPanel(renamed, control, licenseFlag, initialOptions, controlAttachedCallback);

                    return renamed;
                }
            }


            /*
            * create new panel
            */
            AppDockPanel appDockPanel = new AppDockPanel();
            AppDockPanel newPanel = appDockPanel;
            {
                LayoutAnchorable layoutAnchorable = new LayoutAnchorable();

                // Persisted panels can't be closed, so their anchorable stays in the layout and
                // can be found by ContentId again.
                layoutAnchorable.CanClose = !usePersistMode; //can close only when not being persisted 
                layoutAnchorable.CanAutoHide = false;
                layoutAnchorable.FloatingHeight = DefaultFloatingWindowSize.Height;
                layoutAnchorable.FloatingWidth = DefaultFloatingWindowSize.Width;
                // ContentId is what the serialized layout XML uses to tie an anchorable back to
                // its panel; for non-persisted panels it stays null.
                layoutAnchorable.ContentId = contentID;
                layoutAnchorable.Title = contentID;

                newPanel.layoutAnchorable = layoutAnchorable;


                newPanel.dynamicPanelType = dynamicPanelType;
                // Both references point to the same anchorable until a layout load swaps in the
                // anchorable AvalonDock builds from XML.
                newPanel.actualLayoutAnchorable = newPanel.layoutAnchorable;    //Just initialize value

                AttachControlToAppDockPanel(newPanel, control, licenseFlag, initialOptions, controlAttachedCallback);
            }
            // Hooks up whatever must wait for the live anchorable before the panel is added to the
            // dock.
            DoActionWhenActualLayoutAnchroableIsReady(newPanel);

            newPanel.panelID = (usePersistMode ? AppDockPanel.PanelID.DynamicCreatedAndPersist : AppDockPanel.PanelID.DynamicCreated);
            // Adds the anchorable to dockingMgr's layout using AvalonDock's Most placement
            // strategy; the panel is only tracked in appDockPanels after this succeeds.
            newPanel.layoutAnchorable.AddToLayout(dockingMgr, AnchorableShowStrategy.Most);


            // appDockPanels is the list that ApplyLayoutFromXML walks to detach and reattach
            // panels, so a panel missing from it would not survive a layout change.
            appDockPanels.Add(newPanel);
            return newPanel;
        }




        /// <summary>
        /// Runs func with the floating dock windows unowned, then gives them back to the main
        /// window. In WPF an owned window is kept in front of its owner, and clearing Owner lets
        /// func's windows come to the front.
        /// </summary>
        public void DisableAndRestorePanelOwner(Action func)
        {
            LayoutFloatingWindowControl assignedActivatedWindow = null;

            // Only the first floating window is activated in each pass, so with three floating
            // windows one of them gets Activate and the main window is activated after it.
            foreach (LayoutFloatingWindowControl win in dockingMgr.FloatingWindows)
            {
                win.Owner = null;
                if (assignedActivatedWindow == null)
                {
                    win.Activate();
                    assignedActivatedWindow = win;
                }
            }


            // Brings the main window forward last so it is the active window while func runs.
            Application.Current.MainWindow.Activate();

            // A null func is allowed; the owner reset and restore still happen.
            func?.Invoke();


            assignedActivatedWindow = null;
            // Reattaches each floating window through SetParentToMainWindowOfTarget, which
            // reverses the detach done before func.
            foreach (LayoutFloatingWindowControl win in dockingMgr.FloatingWindows)
            {
                win.SetParentToMainWindowOfTarget(null);
                if (assignedActivatedWindow == null)
                {
                    win.Activate();
                    assignedActivatedWindow = win;
                }
            }

            Application.Current.MainWindow.Activate();
        }



        /// <summary>
        /// Replaces the current layout with defaultDockingStateXML. In GUI mode it asks first; the
        /// prompt defaults to No, and any answer but Yes leaves the layout as it is.
        /// </summary>
        public void ResetDockingLayout()
        {
            if (AXPlayerController.Instance().isGUIMode())
            {
                if (MessageBox.Show(Strings.DockingLayout_Reset_Confirm_MessageBoxContent, Strings.DockingLayout_Reset_Confirm_MessageBoxTitle, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) != MessageBoxResult.Yes) return;
            }

            // Outside GUI mode the reset goes ahead with no prompt.
            ApplyLayoutFromXML(defaultDockingStateXML);
            // The annotation toolbox visibility lives in saved state, not in the dock XML, so it
            // is cleared separately after the reset.
            StateSettingsManager.Instance.data.annotationToolbox.isVisible = false;
        }


        #endregion





        #region Onlinepersisted docking layout utilities


        /// <summary>
        /// Bindable list of the local .layout files, built by a folder scan on the first read and
        /// cached after that.
        /// </summary>
        public ObservableCollection<LocalDockingLayoutData> localDockingLayoutDatas
        {
            get
            {
                // Once built, the list is only updated by the methods here; files added to the
                // folder by other means show up only when the collection is replaced.
                if (_localDockingLayoutDatas == null) _localDockingLayoutDatas = GetLocalDockingLayoutDatas();
                return _localDockingLayoutDatas;
            }
            set
            {
                // ObservableCollection compares by reference here, so PropertyChanged fires only
                // when a different collection instance is assigned.
                if (object.Equals(_localDockingLayoutDatas, value)) return;
                _localDockingLayoutDatas = value;
                OnPropertyChanged("localDockingLayoutDatas");
            }
        }
        /// <summary>
        /// Builds one entry per *.layout file and sets only its filename; "Editing.layout" gives an
        /// entry named "Editing".
        /// </summary>
        ObservableCollection<LocalDockingLayoutData> GetLocalDockingLayoutDatas()
        {
            // Makes sure the layouts folder exists so the scan can't fail on a first run.
            DirectoryInfo directoryInfo = DirectoryHelper.CreateDirectoryIfNotExist(Config.Paths.DockingLayoutSetting.LayoutsFolder, true);
            FileInfo[] fileInfos = directoryInfo.GetFiles("*.layout");


            ObservableCollection<LocalDockingLayoutData> newDatas = new ObservableCollection<LocalDockingLayoutData>();
            foreach (FileInfo file in fileInfos)
            {
                LocalDockingLayoutData item = new LocalDockingLayoutData()
                {
                    filename = Path.GetFileNameWithoutExtension(file.Name)
                };
                newDatas.Add(item);
            }


            return newDatas;
        }





        public ObservableCollection<SystemPredefinedDockingLayoutData> systemPredefinedDockingLayoutDatas
        {
            get
            {
                // A missing predefined folder makes the getter return null and scan again on each
                // later read, since the cache is only kept when it is non-null.
                if (_systemPredefinedDockingLayoutDatas == null) _systemPredefinedDockingLayoutDatas = GetSystemPredefinedDockingLayoutDatas();
                return _systemPredefinedDockingLayoutDatas;
            }
            set
            {
                if (object.Equals(_systemPredefinedDockingLayoutDatas, value)) return;
                _systemPredefinedDockingLayoutDatas = value;
                OnPropertyChanged("systemPredefinedDockingLayoutDatas");
            }
        }
        /// <summary>
        /// Same scan as the local list, except that a missing folder yields null rather than being
        /// created.
        /// </summary>
        ObservableCollection<SystemPredefinedDockingLayoutData> GetSystemPredefinedDockingLayoutDatas()
        {
            string folder = Config.Paths.DockingLayoutSetting.SystemPredefinedLayoutsFolder;
            if (!Directory.Exists(folder)) return null;

            DirectoryInfo dirInfo = new DirectoryInfo(folder);
            FileInfo[] fileInfos = dirInfo.GetFiles("*.layout");


            ObservableCollection<SystemPredefinedDockingLayoutData> newDatas = new ObservableCollection<SystemPredefinedDockingLayoutData>();
            foreach (FileInfo file in fileInfos)
            {
                SystemPredefinedDockingLayoutData item = new SystemPredefinedDockingLayoutData()
                {
                    filename = Path.GetFileNameWithoutExtension(file.Name)
                };
                newDatas.Add(item);
            }


            return newDatas;
        }




        /// <summary>
        /// Builds the file path from the layout name; "Editing" becomes
        /// LayoutsFolder\Editing.layout. Save, rename and import all rely on this same path rule.
        /// </summary>
        static string GetLocalLayoutFilePathByName(string filename)
        {
            return Config.Paths.DockingLayoutSetting.LayoutsFolder + "\\" + filename + ".layout";
        }
        static string GetSystemPreDefinedLayoutFilePathByName(string filename)
        {
            return Config.Paths.DockingLayoutSetting.SystemPredefinedLayoutsFolder + "\\" + filename + ".layout";
        }

        /// <summary>
        /// Returns the current dock layout as XML; this text is what every local save stores inside
        /// JsonData.xml.
        /// </summary>
        public string GetSerializeXML()
        {
            return Serialize();
        }









        /*
         * All changes to Local
         */
        public void SaveLocal(LocalDockingLayoutData data)
        {
            // The file is written before the entry is added to the list, so a failed write throws
            // and leaves the list unchanged.
            File.WriteAllText(data.path, data.SerializeData());
            localDockingLayoutDatas.Add(data);
        }

        /// <summary>
        /// Saves the current layout as a new local file and refuses to overwrite one that exists.
        /// </summary>
        public void SaveCurrentLayoutAsNew_Local(string filename)
        {
            // The name check throws with a localized message that callers can show to the user.
            if (File.Exists(GetLocalLayoutFilePathByName(filename))) throw new Exception(Strings.DockingLayoutManage_SaveCurrentLayoutAsNew_Local_FileWithSameNameDoesExist);

            string xml = GetSerializeXML();
            DockingLayoutData.JsonData jsonData = new DockingLayoutData.JsonData()
            {
                xml = xml,
            };

            LocalDockingLayoutData data = new LocalDockingLayoutData()
            {
                filename = filename,
                data = jsonData,
            };
            SaveLocal(data);
        }

        /// <summary>
        /// Overwrites the chosen local file with the current layout.
        /// </summary>
        public void SaveCurrentLayoutToSelected_Local(LocalDockingLayoutData data)
        {
            string xml = GetSerializeXML();
            DockingLayoutData.JsonData jsonData = new DockingLayoutData.JsonData()
            {
                xml = xml,
            };

            // The new JSON is written to disk first and only then stored on data, so a failed
            // write leaves data with its old contents.
            File.WriteAllText(data.path, data.SerializeData(jsonData));
            data.data = jsonData;
        }

        /// <summary>
        /// Applies layout XML to the live dock. Empty or null XML does nothing; other XML runs the
        /// detach, load and reattach sequence inside a modal loading window.
        /// </summary>
        public void ApplyLayoutFromXML(string xml)
        {
            if (xml.IsNullOrEmpty()) return;

            AXPlayerController axController = AXPlayerController.Instance();
            var axHostElement = axController.axHostElement;
            bool showAxHostAgain = false;
            // The AX host element is hidden while the dock rebuilds and shown again afterwards
            // only if it was visible before.
            if (axHostElement.Visibility == Visibility.Visible)
            {
                showAxHostAgain = true;
                axHostElement.Visibility = Visibility.Hidden;
            }


            /*
             * Assemble xml docking data to avalondock object so the docking layout
             * can be displayed
             */
            Controls.LoadingWindow.LoadingWindow win = new Controls.LoadingWindow.LoadingWindow()
            {
                Content = Strings.DockingLayoutManage_ApplyingLayout,
            };


            // The work starts on Loaded and is queued again through the dispatcher, so the loading
            // window can render before the layout load blocks the UI thread.
            win.Loaded += (object sender, RoutedEventArgs e) =>
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(delegate
               {
                    

                    #region Detach controls so they don't crash when working in another dockingpanes

                    /*
                     * Controls need to be detached to they can work fine inside later good LayoutDocumentPane
                     */
                    foreach (AppDockPanel panel in appDockPanels)
                   {
                       // Keeps each panel's current title, because LoadWithXml builds new
                       // anchorables whose titles come from the XML and would hide titles set at
                       // runtime, such as audio window titles.
                       panel.previousTitle = null;
                       if (panel.actualLayoutAnchorable != null) panel.previousTitle = panel.actualLayoutAnchorable.Title;

                       // Clearing the live anchorable detaches the panel so that its control is
                       // not still bound to an anchorable AvalonDock is about to throw away.
                       panel.actualLayoutAnchorable = null;
                   }

                    // Rebuilds the dock from the XML; after this the old anchorable references are
                    // stale.
                    LoadWithXml(xml);
                    foreach (AppDockPanel panel in appDockPanels)
                   {
                       // Binds each panel to the anchorable that LoadWithXml created for it, then
                       // puts back the saved title if there was one.
                       SetActualLayoutAnchorable(panel);
                       if (!panel.previousTitle.IsNullOrEmpty(true))
                       {
                           panel.actualLayoutAnchorable.Title = panel.previousTitle;
                           panel.previousTitle = null;
                       }
                   }

                    // Feature-based hiding and visibility notifications run only after every panel
                    // is rebound, so menu toggles reflect the new layout.
                    HidePanelsByFeatures();
                    FireIsToolWindowVisibleChanged();
                    OnLayoutApplied();

                    #endregion


                    // Closing the window is what returns ShowDialog below, so ApplyLayoutFromXML
                    // only returns after all of the above has run.
                    win.Close();

                    // Show AXHost like what it was just pre-applying
                    if (showAxHostAgain)
                    {
                       // Queued again so the host becomes visible only after the dispatcher has
                       // handled the work already waiting, including the layout changes.
                       Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                           {
                               axHostElement.Visibility = Visibility.Visible;

                           }));
                    }


                }));
            };
            // Blocks the caller until the Loaded handler closes the window.
            win.ShowDialog();
        }





        /// <summary>
        /// Applies the local layout named on the command line, if there is one. The match is an
        /// exact, case-sensitive comparison with the file name without extension, and the first
        /// match wins.
        /// </summary>
        public void ApplyLocalDockingLayoutFromCommadLine()
        {
            CommandLineArgs args = InstanceManager.Instance.args;
            string layoutName = args.loadDockingLayoutName;

            if (layoutName.IsNullOrEmpty(true)) return;

            // Reading localDockingLayoutDatas here may trigger the first folder scan.
            LocalDockingLayoutData foundData = localDockingLayoutDatas.FirstOrDefault((LocalDockingLayoutData l) => string.Equals(l.filename, layoutName));

            if (foundData == null) return;

            ApplySelectedToCurrent_Local(foundData);
        }





        /*
         * All changes to Current
         */
        public void ApplySelectedToCurrent_Local(LocalDockingLayoutData data)
        {
            // A null entry or an entry with no parsed data is ignored silently instead of clearing
            // the layout.
            if (data == null) return;
            var jsonData = data.data;
            if (jsonData == null) return;
            string xml = data.data.xml;
            ApplyLayoutFromXML(xml);
        }

        public void ApplySelectedToCurrent_SystemPredefined(SystemPredefinedDockingLayoutData data)
        {
            if (data == null) return;
            var jsonData = data.data;
            if (jsonData == null) return;
            string xml = data.data.xml;
            ApplyLayoutFromXML(xml);
        }

        public void ApplySelectedToCurrent_Workspace(OnlineDockingLayoutData data)
        {
            if (data == null) return;
            var jsonData = data.data;
            if (jsonData == null) return;
            ApplyLayoutFromJsonData(jsonData);
        }
        /// <summary>
        /// Shared entry point for JsonData from any source; null data or empty XML leaves the
        /// current layout untouched.
        /// </summary>
        public void ApplyLayoutFromJsonData(DockingLayoutData.JsonData jsonData)
        {
            var data = jsonData;
            if (data == null) return;
            var xml = data.xml;
            if (xml.IsNullOrEmpty()) return;

            ApplyLayoutFromXML(xml);
        }




        /*
         * All changes to Local
         */
        public void RemoveSelected_Local(IEnumerable<LocalDockingLayoutData> datas)
        {
            // Takes each entry out of the bound list and then deletes its file.
            if (datas == null) return;
            if (datas.Count() <= 0) return;

            for (int i = 0; i < datas.Count(); i++)
            {
                LocalDockingLayoutData data = datas.ElementAt(i);

                localDockingLayoutDatas.Remove(data);

                string path = data.path;
                // A missing file ends the method at once, so any entries after it are neither
                // removed nor deleted.
                if (!File.Exists(path)) return;
                // A failed delete is swallowed; the entry is already gone from the list even if
                // its file stays on disk.
                try
                {
                    File.Delete(path);
                }
                catch { }

                i--;
            }
        }

        /// <summary>
        /// Renames a local layout file. The name is trimmed first, and an empty name or the same
        /// name is a no-op.
        /// </summary>
        public void RenameLocalLayout(LocalDockingLayoutData data, string newFilename)
        {
            newFilename = newFilename?.Trim();
            if (newFilename.IsNullOrEmpty()) return;
            if (data.filename == newFilename) return;

            string newFilename_fullPath = GetLocalLayoutFilePathByName(newFilename);
            // Throws instead of overwriting another layout with the target name.
            if (File.Exists(newFilename_fullPath)) throw new Exception(Strings.DockingLayoutManage_RenameLayout_Local_FileWithSameNameDoesExist);

            // The file is moved before filename is updated, so a failed move leaves the entry
            // pointing at its old file.
            File.Move(data.path, newFilename_fullPath);

            data.filename = newFilename;
        }





        /*
         * Convenient method for import and export
         */
        string PrepareExportDir(string targetLocation)
        {
            // Builds a folder name of DockingLayoutExported_ plus a yyyyMMdd_HHmmss timestamp
            // under the chosen location, lets DirectoryHelper pick a name that doesn't collide
            // using the "{0}_{1}" pattern and a limit of 100, and then creates the folder.
            string exportDir =
               DirectoryHelper.GetNextUniquePath(
                  Path.Combine(targetLocation, "DockingLayoutExported_" + DateTime.Now.ToString("yyyyMMdd_HHmmss"))
                  , "{0}_{1}", 100);
            DirectoryHelper.CreateDirectoryIfNotExist(exportDir, false);

            return exportDir;
        }
        /// <summary>
        /// One layout is exported through a Save dialog; several are exported through a folder
        /// picker into a new timestamped subfolder. A cancelled dialog returns false.
        /// </summary>
        public bool Export(IEnumerable<LocalDockingLayoutData> datas)
        {
            if (datas.IsNullOrEmpty()) return false;

            if (datas.Count() == 1)
            {
                LocalDockingLayoutData data = datas.First();

                SaveFileDialog dialog = new SaveFileDialog();
                dialog.FileName = data.filename;
                dialog.Filter = "layout file|*.layout";
                if (dialog.ShowDialogWithoutException().GetValueOrDefault())
                {
                    // The local file is copied byte for byte, overwriting the chosen target.
                    File.Copy(data.path, dialog.FileName, true);
                }
                else return false;
            }
            else
            {
                CommonOpenFileDialog dialog = new CommonOpenFileDialog();
                dialog.IsFolderPicker = true;
                if (dialog.ShowDialog() == CommonFileDialogResult.Ok)
                {
                    // Each layout is copied under its own filename into the new folder.
                    string exportDir = PrepareExportDir(dialog.FileName);

                    foreach (LocalDockingLayoutData data in datas)
                    {
                        string path = Path.Combine(exportDir, data.filename + ".layout");
                        File.Copy(data.path, path, true);
                    }

                }
                else return false;
            }


            return true;
        }
        /// <summary>
        /// Online layouts have no local file, so each one is written from its Serialize output,
        /// which holds the whole record and not only the XML.
        /// </summary>
        public bool Export(IEnumerable<OnlineDockingLayoutData> datas)
        {
            if (datas.IsNullOrEmpty()) return false;

            if (datas.Count() == 1)
            {
                OnlineDockingLayoutData data = datas.First();

                SaveFileDialog dialog = new SaveFileDialog();
                // The description is passed through GetSafeFilename because it is free text that
                // may hold characters not allowed in file names.
                dialog.FileName = FileHelper.GetSafeFilename(data.description);
                dialog.Filter = "layout file|*.layout";
                if (dialog.ShowDialogWithoutException().GetValueOrDefault())
                {
                    File.WriteAllText(dialog.FileName, data.Serialize());
                }
                else return false;
            }
            else
            {
                CommonOpenFileDialog dialog = new CommonOpenFileDialog();
                dialog.IsFolderPicker = true;
                if (dialog.ShowDialog() == CommonFileDialogResult.Ok)
                {
                    string exportDir = PrepareExportDir(dialog.FileName);

                    foreach (OnlineDockingLayoutData data in datas)
                    {
                        File.WriteAllText(Path.Combine(exportDir, FileHelper.GetSafeFilename(data.description) + ".layout"), data.Serialize());
                    }
                }
                else return false;
            }

            return true;
        }






        /*
         * Import
         */
        public bool ImportToLocal()
        {
            // Imports one or more .layout files into the local folder. The return value only says
            // whether the dialog was accepted, not how many files were imported.
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "layout file|*.layout";
            dialog.Multiselect = true;
            if (dialog.ShowDialogWithoutException().GetValueOrDefault())
            {
                // File read errors are not caught here and end the import; parse errors are caught
                // for each file.
                foreach (string target in dialog.FileNames)
                {
                    string content = File.ReadAllText(target);
                    LocalDockingLayoutData newLayout = new LocalDockingLayoutData();

                    try
                    {
                        // The full online record format is tried first and only its data part is
                        // kept, so files exported from online layouts can be imported locally.
                        OnlineDockingLayoutData oldData = OnlineDockingLayoutData.Deserialize(content);
                        if (oldData != null) newLayout.data = oldData.data;
                    }
                    catch (Exception)
                    {

                    }
                    // If that fails, the file is read as bare JsonData, the format local files are
                    // saved in; a file matching neither format is skipped.
                    if (newLayout.data == null)
                    {
                        try
                        {
                            DockingLayoutData.JsonData data = DockingLayoutData.DeserializeData(content);
                            if (data != null) newLayout.data = data;
                        }
                        catch (Exception)
                        {

                        }
                    }

                    if (newLayout.data != null)
                    {
                        // The local name comes from the source file name and is made unique in the
                        // layouts folder, so an import never overwrites an existing local layout.
                        string newFilename = GetLocalLayoutFilePathByName(Path.GetFileNameWithoutExtension(target));
                        newFilename = FileHelper.GetNextUniquePath(newFilename);
                        newLayout.filename = Path.GetFileNameWithoutExtension(newFilename);

                        SaveLocal(newLayout);
                    }
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// Imports .layout files as online layouts of the given save type. For GROUP saves they are
        /// first assigned to the logged-in user's groups, and then everything is passed to
        /// dockingLayoutManager.Import.
        /// </summary>
        public bool ImportToOnline(DockingLayoutManager.SaveType saveType, Window owner)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "layout file|*.layout";
            dialog.Multiselect = true;
            if (dialog.ShowDialogWithoutException().GetValueOrDefault())
            {
                var manager = AnnotationProjectManager.Instance;
                string[] targets = dialog.FileNames;
                List<OnlineDockingLayoutData> datas = new List<OnlineDockingLayoutData>();

                foreach (string target in targets)
                {
                    string content = File.ReadAllText(target);
                    OnlineDockingLayoutData newLayout = new OnlineDockingLayoutData();

                    try
                    {
                        OnlineDockingLayoutData oldData = OnlineDockingLayoutData.Deserialize(content);
                        // A full online record keeps its own description and groups; a bare
                        // JsonData file below gets a new record whose description is the file
                        // name.
                        if (oldData != null) newLayout = oldData;
                    }
                    catch (Exception)
                    {

                    }
                    if (newLayout.data == null)
                    {
                        try
                        {
                            DockingLayoutData.JsonData data = DockingLayoutData.DeserializeData(content);
                            if (data != null)
                            {
                                newLayout = new OnlineDockingLayoutData();
                                newLayout.description = Path.GetFileNameWithoutExtension(target);
                                newLayout.data = data;
                            }
                        }
                        catch (Exception)
                        {

                        }
                    }

                    if (newLayout.data != null)
                    {
                        datas.Add(newLayout);
                    }
                }


                // Group assignment only happens when at least one file parsed; an empty list still
                // goes on to Import.
                if (saveType == DockingLayoutManager.SaveType.GROUP)
                {
                    if (datas.Count > 0)
                    {
                        // A GROUP import needs a logged-in user with at least one group; otherwise
                        // it returns false and imports nothing.
                        List<CommonControls.Code.MainPlayer.Data.Group> groups = manager.loggedInUser?.Groups;
                        if (groups == null) return false;
                        if (groups.Count <= 0) return false;

                        // By default every group of the user is the target, which is what happens
                        // when the user has exactly one group.
                        List<IrisUser.GroupData> targetGroups = manager.loggedInUser.getGroupData();
                        // With more than one group the user must choose in GUI mode; in non-GUI
                        // mode there is no one to ask, so the import is abandoned.
                        if (groups.Count > 1)
                        {
                            if (AXPlayerController.Instance().isGUIMode())
                            {
                                CustomMessageBox win = new CustomMessageBox()
                                {
                                    Title = "Choose target group for imported docking layout",
                                };
                                SelectGroupsFromGroupsForCurrentLoginUser content = new SelectGroupsFromGroupsForCurrentLoginUser();
                                win.Content = content;
                                win.Width = 400;
                                win.MinHeight = 150;
                                win.SizeToContent = SizeToContent.Height;
                                win.TEXT_Okay = Strings.OK;
                                win.TEXT_Cancel = Strings.Cancel;
                                win.button = MessageBoxButton.OKCancel;
                                win.Owner = owner;
                                win.CanMaximize = false;
                                win.CanMinimize = false;
                                // OK stays disabled until at least one group is ticked, so a
                                // confirmed dialog always yields a non-empty target list.
                                win.OkayCanExecute = ()
                                    => 
                                    !content.selectedGroups.IsNullOrEmpty();




                                if (win.ShowDialog() == MessageBoxResult.OK)
                                {
                                    targetGroups = content.selectedGroups.Select((SelectFromLoginGroupsHelper.GroupSelection g) => g.group).ToList();
                                }
                                else return false;
                            }
                            else
                            {
                                return false;
                            }
                        }

                        // Every imported layout gets the same target groups, replacing any groups
                        // a full online record carried.
                        datas.ForEach((OnlineDockingLayoutData d) =>
                        {
                            d.groups = targetGroups;
                        });
                    }
                }


                manager.dockingLayoutManager.Import(datas, saveType);
                return true;
            }
            return false;
        }

        #endregion






        #region Methods for Window Title

        /// <summary>
        /// Builds the title from the panel's initial title, a localized input or output clause and
        /// optional extra text. A panel or initialOptions that is null leaves the title unchanged.
        /// </summary>
        public void SetToolWindowTitle_ForAudio(AppDockPanel panel, bool audioSourceFromInput, string extraInfo = null)
        {
            if (panel == null) return;
            if (panel.initialOptions == null) return;

            string title = panel.initialOptions.title + string.Format(Strings.ToolWindowTitle_AudioSourceClause, audioSourceFromInput ? Strings.ToolWindowTitle_AudioSourceClause_Input : Strings.ToolWindowTitle_AudioSourceClause_Output);
            if (!extraInfo.IsNullOrEmpty()) title += extraInfo;

            // Both anchorables are updated because after a layout load they can be different
            // objects, and ApplyLayoutFromXML carries the live one's title across the next load.
            if (panel.actualLayoutAnchorable != null) panel.actualLayoutAnchorable.Title = title;
            if (panel.layoutAnchorable != null) panel.layoutAnchorable.Title = title;
        }
        /// <summary>
        /// Sets the same title as SetToolWindowTitle_ForAudio with no extra info.
        /// </summary>
        public void SetToolWindowTitle_ForAudio_WithLoudnessChannelMapping(AppDockPanel panel, bool audioSourceFromInput, IEnumerable<AXPlayerWrapper.LoudnessChannelMappingDataOnly> loudnessMapping)
        {
            AXPlayerController axController = AXPlayerController.Instance();
            SetToolWindowTitle_ForAudio(panel, audioSourceFromInput);
        }



        #endregion





        #region INotifyPropertyChanged implement

        public event PropertyChangedEventHandler PropertyChanged
        {
            // Subscribers are stored in the _propertyChanged delegate field.
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }
        /// <summary>
        /// Raises PropertyChanged for the lazily built layout lists and any other bound property.
        /// </summary>
        public virtual void OnPropertyChanged(String propertyName)
        {
            // The delegate is copied to a local first, so an unsubscribe between the null check
            // and the call can't leave handler null.
            PropertyChangedEventHandler handler = _propertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion



    }
}
