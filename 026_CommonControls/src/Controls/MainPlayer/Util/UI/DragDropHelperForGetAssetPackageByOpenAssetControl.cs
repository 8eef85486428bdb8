/*
 * Turns files or folders dropped on a WPF element into asset packages and passes them to a
 * caller's callback. Attach allows dropping on the target and adds two preview handlers. On
 * drag-over, the handler picks the cursor effect by asking the player controller whether the
 * dropped paths can be opened, then asking the optional caller check. On drop, it resolves each
 * path through the controller and calls the callback once per path. Both handlers rely on the
 * controller singleton rather than on state of their own.
 */
using System.Linq;
using System.Windows;
using System.IO;

#region Main Player support

using CommonControls.Code.MainPlayer.Data;

#endregion

namespace CommonControls.Controls.MainPlayer.Util.UI
{
    public static class DragDropHelperForGetAssetPackageByOpenAssetControl // helper class
    {
        public static void Attach(FrameworkElement target, System.Action<AssetPackage, DragEventArgs> callback, System.Func<DragEventArgs, bool> canDropCallback = null)
        {
            // A null target or callback attaches nothing and leaves AllowDrop unchanged.
            if (target == null)
            {
                return;
            }

            if (callback == null)
            {
                return;
            }

            target.AllowDrop = true;

            DragEventHandler eventFDog_DragOver = (object s, DragEventArgs e) =>
            {
                bool retValue = false;

                // Data without a file list keeps retValue false and leaves the event unhandled, so
                // the effect shown is None.
                if (e.Data.GetDataPresent(DataFormats.FileDrop, true))
                {
                    string[] paths = (string[])e.Data.GetData(DataFormats.FileDrop, true);
                    retValue = AXPlayerController.Instance().IsValidDragDropVideoFilesToOpen(paths.ToList());

                    // The caller's check runs only after the controller accepts the paths, so it
                    // can only narrow the result.
                    if (retValue && canDropCallback != null)
                    {
                        retValue = canDropCallback(e);
                    }
                    e.Handled = true;
                }

                if (retValue)
                {
                    e.Effects = DragDropEffects.All;
                }
                else
                {
                    e.Effects = DragDropEffects.None;
                }
            };

            target.PreviewDragOver -= eventFDog_DragOver;
            target.PreviewDragOver += eventFDog_DragOver;

            DragEventHandler eventFDog_Drop = (object s, DragEventArgs e) =>
            {
                string[] paths = (string[])e.Data.GetData(DataFormats.FileDrop, true);

                // The drop is processed only when the data carries a file list; otherwise the
                // event stays unhandled for other handlers.
                if (paths != null)
                {
                    string filePath = paths.First();
                    AXPlayerController localAXPlayerController = AXPlayerController.Instance();

                    foreach (var path in paths)
                    {
                        AssetPackage localAssetPackage = null;

                        if (File.Exists(path))
                        {
                            localAssetPackage = localAXPlayerController.GetAssetPackageByOpenAssetControl(filepath: path);
                        }
                        else if (Directory.Exists(path))
                        {
                            localAssetPackage = localAXPlayerController.GetAssetPackageByOpenAssetControl(filepath: path);
                        }

                        // The callback runs once per dropped path and gets a null package for a
                        // path that is neither an existing file nor a directory.
                        callback(localAssetPackage, e);
                    }

                    e.Handled = true;
                }
            };

            target.PreviewDrop -= eventFDog_Drop;
            target.PreviewDrop += eventFDog_Drop;
        }
    }
}
