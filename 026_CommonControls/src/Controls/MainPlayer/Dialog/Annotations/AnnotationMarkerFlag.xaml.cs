using CommonControls.Code.MainPlayer.Data;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CommonControls.Controls.MainPlayer.Dialog.Annotations
{
    /// <summary>
    /// Interaction logic for AnnotationMarkerFlag.xaml: the marker of one annotation on the
    /// annotation strip (AnnotationMarkers), the editable counterpart of AnnotationMarkerFlagReadOnly.
    /// The flag places itself on the strip from its frame number and the strip width.
    /// </summary>
    public partial class AnnotationMarkerFlag : UserControl, INotifyPropertyChanged
    {
        public Annotation annotation { get; set; }

        private Double m_dAnnotationMarkerStripWidth;
        public Double AnnotationMarkerStripWidth
        {
            get { return m_dAnnotationMarkerStripWidth; }
            set
            {
                if (m_dAnnotationMarkerStripWidth == value)
                    return;
                m_dAnnotationMarkerStripWidth = value;
                OnPropertyChanged("AnnotationMarkerStripWidth");
                PlaceOnStrip();
            }
        }

        private int m_iFrameNumber;
        public int FrameNumber
        {
            get { return m_iFrameNumber; }
            set
            {
                if (m_iFrameNumber == value)
                    return;
                m_iFrameNumber = value;
                OnPropertyChanged("FrameNumber");
                PlaceOnStrip();
            }
        }

        private int m_iFlagWidth;
        public int FlagWidth
        {
            get { return m_iFlagWidth; }
            set
            {
                if (m_iFlagWidth == value)
                    return;
                m_iFlagWidth = value;
                OnPropertyChanged("FlagWidth");
            }
        }

        private bool m_bHighlighted = false;
        public bool isHighlighted
        {
            get { return m_bHighlighted; }
            set
            {
                if (m_bHighlighted == value)
                    return;
                m_bHighlighted = value;
                OnPropertyChanged("isHighlighted");
                flagShape.Fill = m_bHighlighted ? Brushes.Yellow : Brushes.White;
            }
        }

        public AnnotationMarkerFlag(Annotation annotation)
        {
            InitializeComponent();
            this.annotation = annotation;
            // The default flag width is 4, as for the read-only flag.
            FlagWidth = 4;
        }

        /// <summary>
        /// Left edge on the canvas: the frame's share of the clip times the strip width.
        /// </summary>
        private void PlaceOnStrip()
        {
            long totalFrames = AXPlayerController.Instance().totalFrames;
            if (totalFrames <= 0)
                return;
            Canvas.SetLeft(this, m_iFrameNumber * m_dAnnotationMarkerStripWidth / totalFrames);
        }

        private void AnnotationMarkerFlagControl_Loaded(object sender, RoutedEventArgs e)
        {
            PlaceOnStrip();
        }

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
