/*
 * Holds WorkspaceViewer's nested helper types along with the binding proxy and value converters
 * that its XAML uses. ThumbnailProcess makes a thumbnail outside this process through a temp file.
 * CreateThumbnailprocess writes the serialized asset to that file and starts AXUtilities.exe,
 * passing the same path as the output filename. The caller then checks HasExited and RunningTime,
 * and may call KillProcess. Once the helper has exited, ReadDataFromTempFile reads the JSON from
 * that file and deletes it. The converters turn bound node data into display text, with a fallback
 * when a lookup finds nothing.
 */
namespace CommonControls.Controls.MainPlayer.Dialog.Annotations;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using CommonClass;
using CommonControls.Code.MainPlayer;
using CommonControls.Code.MainPlayer.AnnotationProject;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.resources;
using Xceed.Wpf.AvalonDock.Layout;

public partial class WorkspaceViewer : UserControl, INotifyPropertyChanged
{
    public enum SortCriteria
    {
        AssetName,
        Filename,
        Filesize,
        DisplayWidth,
        DisplayHeight,
        FrameRate,
        TotalFrames,
        VideoCodec,
        AudioCodec,
        AudioChannels,
        NumUnreadMsgs,
        Description,
    }

    /// <summary>
    /// Describes one user-defined metadata column. CustomMetaDataConverter matches a node's
    /// metadata entries to a column through the ID here.
    /// </summary>
    public class CustomMetaDataColumns
    {
        public int ID { get; set; }
        public string ColumnHeader { get; set; }
        public int Position { get; set; }
    }

    // WorkspaceMode (ICON_VIEW, LIST_VIEW) is declared in WorkspaceViewer.xaml.cs.

    public class ThumbnailProcess
    {
        public string tempDirectory { get; set; }
        public string ThumbnailFileName { get; set; }
        public string FileProperties { get; set; }
        public ProjectNode ProjNode { get; set; }
        public Process process { get; set; }
        public DateTime creationTime { get; set; }
        public string DataExchangeFilename { get; set; }
        public void KillProcess()
        {
            if (this.process != null && !this.process.HasExited)
            {
                this.process.Kill();
            }
        }

        public AssetPackage assetPackage { get; set; }

        /// <summary>
        /// Gives the seconds since CreateThumbnailprocess set creationTime. If 2.5 seconds have
        /// passed, it returns 2.5, which the caller can use to decide when to give up on the
        /// helper.
        /// </summary>
        public double RunningTime()
        {
            return (DateTime.Now - this.creationTime).TotalSeconds;
        }


        /// <summary>
        /// Resets the thumbnail state, then writes the asset to a fresh temp file and launches the
        /// helper. The temp file stays in place until ReadDataFromTempFile deletes it.
        /// </summary>
        public void CreateThumbnailprocess(AssetPackage asset, int iResolution, ProjectNode projNode, int iPercentOffset)
        {
            this.assetPackage = asset;
            this.creationTime = DateTime.Now;
            this.ThumbnailFileName = null;
            this.ProjNode = projNode;

            string outputFolder = System.IO.Path.Combine(Code.MainPlayer.ApplicationSettings.Config.Paths.AppTempDirectory, "axUtilities");
            // A unique path under the app temp directory's axUtilities folder means that several
            // thumbnail jobs running at once don't overwrite each other's files.
            this.DataExchangeFilename = IXVELIO.Util.FileUtil.GenerateUniqueTempFilenameWithFileExistCheck(outputFolder);

            // A null asset gives a null string, so the file gets only a line break.
            string assetString = asset?.Serialize();

            // Make a copy of the asset package in a temp file.
            using (StreamWriter writer = new StreamWriter(this.DataExchangeFilename))
            {
                writer.WriteLine(assetString);
            }

            this.process = new Process();
            StringBuilder productArgs = new StringBuilder();
            // Doubling each quote lets the product string sit inside the quoted /ProductInfo
            // argument, so a"b becomes a""b.
            productArgs.Append(AXPlayerController.Instance().GenerateProductString().Replace("\"", "\"\""));
            // With resolution 160 and offset 10, the line reads /outputfilename="path"
            // /resolution=160 /offset=10 /ParentProcessID=n /ProductInfo="...".
            this.process.StartInfo.Arguments =
                "/outputfilename=\"" + this.DataExchangeFilename + "\"" +
                " /resolution=" + iResolution.ToString() +
                " /offset=" + iPercentOffset.ToString() +
                " /ParentProcessID=" + Process.GetCurrentProcess().Id.ToString() +
                " /ProductInfo=\"" + productArgs.ToString() + "\"";
            this.process.StartInfo.FileName = Code.MainPlayer.ApplicationSettings.Config.Paths.ApplicationDirectory + @"\AXUtilities.exe";

            this.process.StartInfo.CreateNoWindow = true;
            // Redirecting standard output requires UseShellExecute to be false.
            this.process.StartInfo.UseShellExecute = false;

            this.process.StartInfo.RedirectStandardOutput = true;

            // Use hidden style for main window which was created before.
            this.process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;

            this.process.Start();
            // The priority can only be set once the process is running, so this must come after
            // Start.
            this.process.PriorityClass = ProcessPriorityClass.BelowNormal;
            this.process.BeginOutputReadLine();
        }

        public bool HasExited()
        {
            // A null process counts as exited, so an instance that was never started reads as
            // finished and doesn't block polling.
            return this.process == null || this.process.HasExited;
        }

        /// <summary>
        /// Call this only after the helper has exited. Only the first thumbnail entry is used, and
        /// a missing key leaves its field null. If the JSON is invalid, Parse throws before the
        /// file is deleted, so the file stays on disk.
        /// </summary>
        public void ReadDataFromTempFile()
        {
            using (StreamReader sr = new StreamReader(this.DataExchangeFilename))
            {
                string strResult = sr.ReadToEnd();
                var parsedJSON = Newtonsoft.Json.Linq.JObject.Parse(strResult);
                this.tempDirectory = parsedJSON["thumbnailLocation"]?.ToString();
                // A missing or non-array thumbnailDetails is treated as an empty list, which
                // leaves ThumbnailFileName and FileProperties as they were.
                Newtonsoft.Json.Linq.JArray thumbnails = parsedJSON["thumbnailDetails"] as Newtonsoft.Json.Linq.JArray ?? new Newtonsoft.Json.Linq.JArray();
                if (thumbnails != null && thumbnails.Count > 0)
                {
                    ThumbnailFileName = thumbnails[0]["Filename"]?.ToString();
                    FileProperties = thumbnails[0]["FileProperties"]?.ToString();
                }
            }

            // Delete temp file.
            try
            {
                // Errors while deleting are swallowed, so a locked or vanished file doesn't stop
                // the read result from being used.
                if (File.Exists(this.DataExchangeFilename))
                {
                    File.Delete(this.DataExchangeFilename);
                }
            }
            catch { }
        }


        private void Process_OutputDataReceived1(object sender, DataReceivedEventArgs e)
        {
            if (e.Data != null)
            {
                var output = e.Data.Trim();
                this.ThumbnailFileName = null;

                try
                {
                    if (output != "")
                    {
                        var parsedJSON = Newtonsoft.Json.Linq.JObject.Parse(output);
                        this.ThumbnailFileName = parsedJSON.GetValue("Filename").ToString();
                        FileProperties = parsedJSON.GetValue("FileProperties").ToString();
                    }
                }
                catch (Exception ex)
                {

                }
            }
        }
    }

    /// <summary>
    /// Pairs a node with its precomputed key, so nodes can be sorted without working out the key
    /// again on every comparison.
    /// </summary>
    private readonly struct NodeSortEntry
    {
        public NodeSortEntry(BaseNode node, IComparable key)
        {
            Node = node;
            Key = key;
        }

        public BaseNode Node { get; }
        public IComparable Key { get; }
    }
}


/// <summary>
/// Because it derives from Freezable, an instance placed in resources picks up the DataContext.
/// Elements outside the visual tree, such as grid columns, can then bind through Data.
/// </summary>
public class BindingProxy : Freezable
{
    /// <summary>
    /// Freezable needs this factory so that WPF can clone the proxy.
    /// </summary>
    protected override Freezable CreateInstanceCore()
    {
        return new BindingProxy();
    }

    // Using a DependencyProperty as the backing store for Data.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty DataProperty =
        DependencyProperty.Register("Data", typeof(object), typeof(BindingProxy), new PropertyMetadata(null));

    public object Data
    {
        get { return GetValue(DataProperty); }
        set { SetValue(DataProperty, value); }
    }
}


public class CustomMetaDataConverter : IValueConverter
{
    /// <summary>
    /// Each column gets its own converter instance, with ColumnID set to that column's ID.
    /// </summary>
    public int ColumnID { get; set; }

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if ((value is not null) &&
            (value is List<BaseNode.CustomMetadata>))
        {
            var values = value as List<BaseNode.CustomMetadata>;
            if (values.Count > 0)
            {
                // If several entries share this ID, the first one in the list is shown.
                var cmd = values.FirstOrDefault(x => x.CustomColumnID == ColumnID);
                if (cmd is not null)
                {
                    return cmd.MetadataValue;
                }
            }
        }

        // A null value, a different type, an empty list or no matching ID all show as an empty
        // cell.
        return "";
    }

    public object ConvertBack(object value, Type targetTypes, object parameter, System.Globalization.CultureInfo culture)
    {
        // The converter only works one way, so writing back from the UI is not supported.
        throw new NotImplementedException();
    }
}


public class FilePropertiesConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is not null && parameter is not null)
        {
            string json = value.ToString();
            string propertyName = parameter.ToString();

            // The bound value is treated as JSON text, and the converter parameter names the
            // property that is taken from it.
            return WorkspaceTree.GetPropertyFromProjectDetails(json, propertyName);

        }
        return "";
    }

    public object ConvertBack(object value, Type targetTypes, object parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}

public class QCResultStatusConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is not null)
        {
            string statusName = null;
            try
            {
                //get the status description for the current value
                short statusValue = short.Parse(value.ToString());
                statusName = AnnotationProjectManager.Instance.qcResultManager.Settings?.Get_QCResult_Status_ByValue(statusValue).description;
            }
            catch (Exception) { }

            if (statusName is null) statusName = value.ToString();
            return statusName;
        }

        // A null input gives null rather than the empty string that the other converters return.
        return null;
    }

    public object ConvertBack(object value, Type targetTypes, object parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
