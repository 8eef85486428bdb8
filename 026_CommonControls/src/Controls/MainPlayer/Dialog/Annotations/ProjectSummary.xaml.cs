/*
 * Shows a project's name and the paths of its media, audio and subtitle assets through list
 * bindings. PopulateAssets takes a project, fills the name box and builds the three path lists.
 * Each list property raises PropertyChanged only when handed a different object, so the method
 * replaces the lists rather than only adding to them. The name box gets focus when the control
 * loads.
 */
using CommonControls.Code.MainPlayer.Data;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace CommonControls.Controls.MainPlayer.Dialog.Annotations
{
    /// <summary>
    /// Interaction logic for ProjectSummary.xaml
    /// </summary>
    public partial class ProjectSummary : UserControl, INotifyPropertyChanged
    {
        private List<string> fileListBoxValuesValue;
        private List<string> audioListBoxValuesValue;
        private List<string> subtitleListBoxValuesValue;

        public event PropertyChangedEventHandler PropertyChanged;

        public List<string> fileListBoxValues
        {
            get { return fileListBoxValuesValue; }
            set
            {
                // List<string> compares by reference here, so assigning the same list again, even
                // after adding items, raises no notification.
                if (object.Equals(this.fileListBoxValuesValue, value))
                    return;

                this.fileListBoxValuesValue = value;
                this.OnPropertyChanged("fileListBoxValues");
            }
        }
        public List<string> audioListBoxValues
        {
            get { return audioListBoxValuesValue; }
            set
            {
                if (object.Equals(this.audioListBoxValuesValue, value))
                    return;

                this.audioListBoxValuesValue = value;
                this.OnPropertyChanged("audioListBoxValues");
            }
        }
        public List<string> subtitleListBoxValues
        {
            get { return subtitleListBoxValuesValue; }
            set
            {
                if (object.Equals(this.subtitleListBoxValuesValue, value))
                    return;

                this.subtitleListBoxValuesValue = value;
                this.OnPropertyChanged("subtitleListBoxValues");
            }
        }

        private PersonalProjectDetails m_projectDetails;
        /// <summary>
        /// Holds the project last passed to PopulateAssets; null is allowed and leaves the name box
        /// and the lists empty.
        /// </summary>
        public PersonalProjectDetails projectDetails
        {
            get
            {
                return m_projectDetails;
            }
            set
            {
                if (object.Equals(this.m_projectDetails, value))
                    return;

                this.m_projectDetails = value;
                this.OnPropertyChanged("projectDetails");
            }
        }
        public ProjectSummary()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A null project, or one without assets, yields an empty name box and three empty lists.
        /// </summary>
        public void PopulateAssets(PersonalProjectDetails projDetails, bool bShowProjectNameAsReadOnly = false)
        {
            projectDetails = projDetails;

            // Fresh lists are created first so bindings see a new instance; items are then added
            // and the filled lists are published again as new instances.
            this.fileListBoxValues = new List<string>();
            this.audioListBoxValues = new List<string>();
            this.subtitleListBoxValues = new List<string>();

            this.textBoxProjectName.Text = "";
            if (this.projectDetails != null)
            {
                this.textBoxProjectName.Text = this.projectDetails.ProjectName;
                // Only sets read-only; a later call with false leaves an earlier read-only setting
                // in place.
                if (bShowProjectNameAsReadOnly)
                {
                    this.textBoxProjectName.IsReadOnly = true;
                }

                if (this.projectDetails.assets != null)
                {
                    AssetPackage pPackage = this.projectDetails.assets;
                    // For an image sequence the file list shows each sequence's directory, not its
                    // start file; otherwise it shows each video's path.
                    if (pPackage.isImageSequence)
                    {
                        foreach (AssetPackage.ImageSequenceAsset imageSeq in pPackage.imageSequences)
                        {
                            this.fileListBoxValues.Add(imageSeq.dirPath);
                        }
                    }
                    else
                    {
                        foreach (var video in pPackage.videos)
                        {
                            this.fileListBoxValues.Add(video.path);
                        }
                    }

                    // Audio paths from all channels are flattened into one list in channel order.
                    foreach (var channel in pPackage.audioChannels)
                    {
                        foreach (var audio in channel.audios)
                        {
                            this.audioListBoxValues.Add(audio.path);
                        }
                    }

                    foreach (var subtitle in pPackage.subtitles)
                    {
                        this.subtitleListBoxValues.Add(subtitle.path);
                    }
                }
            }

            // Copying into a new instance makes the setter see an unequal object and notify, so
            // bindings pick up the items added above.
            this.fileListBoxValues = new List<string>(this.fileListBoxValues);
            this.audioListBoxValues = new List<string>(this.audioListBoxValues);
            this.subtitleListBoxValues = new List<string>(this.subtitleListBoxValues);
        }

        private void projectSummary_Loaded(object sender, RoutedEventArgs e)
        {
            this.textBoxProjectName.Focus();
        }

        /// <summary>
        /// The handler is copied to a local before the null check, so a subscriber removed between
        /// the check and the call cannot cause a null invocation.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

}
