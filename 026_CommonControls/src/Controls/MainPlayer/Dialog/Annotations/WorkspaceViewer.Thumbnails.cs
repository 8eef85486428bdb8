#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using CommonControls.Code.MainPlayer.Data;

#endregion


namespace CommonControls.Controls.MainPlayer.Dialog.Annotations
{
  public partial class WorkspaceViewer : UserControl, INotifyPropertyChanged
  {
    /// <summary>
    /// Thumbnail queue of the shown workspace: each project node without an image (or marked by
    /// AddToRefreshList) gets one from AXUtilities, at most m_iMaxConcurrentThumbnailGeneration at
    /// a time. The project's asset package is read from the database; a missing video marks the
    /// node FileNotExists. A finished thumbnail is stored with the asset metadata for the signed-in
    /// member and shown on the node.
    /// </summary>
    private void backgroundWorkerGenerateThumbnails_DoWork(object sender, DoWorkEventArgs e)
    {
      var worker = (BackgroundWorker)sender;
      m_bCancelCurrentThreadGenerateThumbnailsOperation = false;
      var dbHelper = SetThreadsDBConnections();
      var processes = new List<ThumbnailProcess>();
      var attemptedIDs = new HashSet<int>();
      try
      {
        while (!worker.CancellationPending && !m_bCancelCurrentThreadGenerateThumbnailsOperation)
        {
          var db = dbHelper.GetDB();
          var user = axPlayerController.annotations.loggedInUser;
          if (db == null || user == null)
            break;

          List<ProjectNode> nodes = null;
          Application.Current.Dispatcher.Invoke(() =>
            nodes = CurrentNode?.nodes?.OfType<ProjectNode>().ToList() ?? new List<ProjectNode>());

          lock (m_forceThumbnailRefreshLock)
          {
            attemptedIDs.ExceptWith(m_forceThumbnailRefreshProjectIDs);
            m_forceThumbnailRefreshProjectIDs.Clear();
          }

          var percentOffset = CurrentWorkspace?.WorkspaceSettings?.thumbnailOption?.positionInPercent ?? 50;
          foreach (var node in nodes.Where(x => x.imgSource == null && !attemptedIDs.Contains(x.ID)))
          {
            if (processes.Count >= m_iMaxConcurrentThumbnailGeneration || worker.CancellationPending)
              break;

            attemptedIDs.Add(node.ID);
            try
            {
              var details = PersonalProjectDetails.GetPersonalProjectDetails(PersonalProjectDetails.GetProjectDetails(node.ID, db), db);
              var asset = AssetPackage.Deserialize(details.OriginalAssets);
              var videoPath = asset?.videos != null && asset.videos.Count > 0 ? asset.videos[0].path : null;
              var fileExists = videoPath != null && File.Exists(videoPath);
              Application.Current.Dispatcher.BeginInvoke((Action)(() => node.FileNotExists = videoPath != null && !fileExists));
              if (!fileExists && !(asset != null && (asset.isImageSequence || asset.isNetworkStream)))
                continue;

              var process = new ThumbnailProcess();
              process.CreateThumbnailprocess(asset, m_iThumbnailWidth, node, percentOffset);
              processes.Add(process);
              lock (m_thumbnailProcessesLock) m_runningThumbnailProcesses.Add(process);
            }
            catch (Exception)
            {
              // A project that cannot be read or started is left without a thumbnail.
            }
          }

          foreach (var process in processes.ToList())
          {
            if (process.RunningTime() > m_dblThumbnailGenerationprocessTimeOut)
              process.KillProcess();
            if (!process.HasExited())
              continue;

            processes.Remove(process);
            lock (m_thumbnailProcessesLock) m_runningThumbnailProcesses.Remove(process);
            try
            {
              process.ReadDataFromTempFile();
              if (process.ThumbnailFileName == null)
                continue;

              var thumbnail = IXVELIO.Util.FileUtil.GetBytesFromFile(process.ThumbnailFileName, true);
              var metadata = "Name = " + process.ProjNode.Name + Environment.NewLine + Environment.NewLine
                             + axPlayerController.annotations.GenerateAssetMetadata(process.FileProperties, process.assetPackage);
              db.ProjectMembers_UpdateProjectMemberMetadataAndProjectDescription(process.ProjNode.ID, user.ID, thumbnail, metadata,
                CommonControls.Code.MainPlayer.Data.Annotations.GenerateShortAssetMetadata(process.FileProperties), process.FileProperties);
              var node = process.ProjNode;
              Application.Current.Dispatcher.BeginInvoke((Action)(() =>
              {
                node.imgSource = IXVELIO.Util.ImageHelper.GetBitmapFromByteArray(thumbnail);
                m_thumbnailsToRefresh.Remove(node);
              }));
              if (process.tempDirectory != null)
                Directory.Delete(process.tempDirectory, true);
            }
            catch (Exception)
            {
              // A failed result leaves the node without a thumbnail until it is refreshed.
            }
          }

          System.Threading.Thread.Sleep(100);
        }
      }
      finally
      {
        foreach (var process in processes)
        {
          try
          {
            process.KillProcess();
          }
          catch
          {
          }
        }
        dbHelper.CloseConnectionAndDestroyInstance();
      }
      e.Cancel = worker.CancellationPending;
    }
  }
}
