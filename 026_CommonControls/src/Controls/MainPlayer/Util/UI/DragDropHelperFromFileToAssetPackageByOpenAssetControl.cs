/*
 * Adapts the library's FileDragDropHelper so that a drop delivers a batch of asset packages
 * instead of file paths. Attach builds two wrappers and hands both to FileDragDropHelper. The
 * can-drop wrapper first asks the player controller whether the dropped paths may be opened, and
 * only then consults the caller's optional check. The drop wrapper resolves each existing file or
 * folder to an asset package through the controller. Paths that resolve to nothing are left out,
 * and the caller's callback runs once per drop, only when at least one package was produced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows;

using CommonControls.Code.MainPlayer.Data;

using IXVELIO.DataTypeHandle;
using IXVELIO.Util;
using IXVELIO.WPF;

namespace CommonControls.Controls.MainPlayer.Util.UI
{
    public static class DragDropHelperFromFileToAssetPackageByOpenAssetControl // helper class
    {
        #region Public nest classes

        /// <summary>
        /// Carries the resolved packages together with the helper's original arguments, so callers
        /// can still reach the dropped paths.
        /// </summary>
        public class FileToAssetPackageDropEventArgs
        {
            public List<AssetPackage> assetPackageList;
            public FileDragDropHelper.FileDragEventArgs fileDragEventArgs;
        }

        public class FileToAssetPackageDragOverEventArgs
        {
            public FileDragDropHelper.FileDragEventArgs fileDragEventArgs;
        }

        #endregion

        #region Public member functions

        public static void Attach(FrameworkElement target, Action<FileToAssetPackageDropEventArgs> callback, Func<FileToAssetPackageDragOverEventArgs, bool> canDropCallback = null)
        {
            if (target == null)
            {
                return;
            }

            if (callback == null)
            {
                return;
            }

            // Used as FileDragDropHelper's can-drop test; the caller's check is consulted only
            // after the controller accepts the paths.
            Func<FileDragDropHelper.FileDragEventArgs, bool> realcanDropCallback = (FileDragDropHelper.FileDragEventArgs args) =>
            {
                bool retValue = true;
                retValue = AXPlayerController.Instance().IsValidDragDropVideoFilesToOpen(args.files.ToList());
                if (retValue && canDropCallback != null)
                {
                    retValue = canDropCallback(new FileToAssetPackageDragOverEventArgs { fileDragEventArgs = args });
                }

                return retValue;
            };

            Action<FileDragDropHelper.FileDragEventArgs> realCallback = (FileDragDropHelper.FileDragEventArgs args) =>
            {
                var droppedFiles = args.files;

                // A null or empty file list ends the drop without calling back.
                if (droppedFiles.IsNullOrEmpty())
                {
                    return;
                }

                var localAXPlayerController = AXPlayerController.Instance();
                var assetPackageList = new List<AssetPackage>();

                foreach (var droppedFile in droppedFiles)
                {
                    AssetPackage localAssetPackage = null;

                    if (File.Exists(droppedFile))
                    {
                        localAssetPackage = localAXPlayerController.GetAssetPackageByOpenAssetControl(filepath: droppedFile);
                    }
                    else if (Directory.Exists(droppedFile))
                    {
                        localAssetPackage = localAXPlayerController.GetAssetPackageByOpenAssetControl(filepath: droppedFile);
                    }

                    // Paths that are not existing files or folders, or that the controller does
                    // not resolve, are left out of the list.
                    if (localAssetPackage != null)
                    {
                        assetPackageList.Add(localAssetPackage);
                    }
                }

                // Skipped when nothing resolved, so the callback always receives at least one
                // package.
                if (!assetPackageList.IsNullOrEmpty())
                {
                    callback(new FileToAssetPackageDropEventArgs
                             {
                                 assetPackageList = assetPackageList,
                                 fileDragEventArgs = args
                             });
                }
            };

            FileDragDropHelper.Attach(target, realCallback, realcanDropCallback);
        }

        #endregion
    }
}
