/*
 * A user control that exposes one annotation marker flag's state as bindable properties: the strip
 * width, the frame number, the flag width, the priority and whether it is highlighted. Each setter
 * stores the new value and raises PropertyChanged only when the value actually differs, so XAML
 * bindings refresh without redundant notifications. The constructor loads the XAML first and then
 * sets the flag width to 4 pixels.
 */
using CommonControls.Code.MainPlayer.Data;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace CommonControls.Controls.MainPlayer.Dialog.Annotations
{
    /// <summary>
    /// Interaction logic for AnnotationMarkerFlagReadOnly.xaml
    /// </summary>
    public partial class AnnotationMarkerFlagReadOnly : UserControl, INotifyPropertyChanged
    {
        private Double m_dAnnotationMarkerStripWidth;
        public Double AnnotationMarkerStripWidth
        {
            get { return m_dAnnotationMarkerStripWidth; }
            set
            {
                // An exact equality test on the double; an unchanged width returns early, so no
                // PropertyChanged event fires.
                if (m_dAnnotationMarkerStripWidth == value)
                    return;
                m_dAnnotationMarkerStripWidth = value;
                OnPropertyChanged("AnnotationMarkerStripWidth");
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

        private int m_Priority;
        public int Priority
        {
            get { return m_Priority; }
            set
            {
                if (m_Priority == value)
                    return;
                m_Priority = value;
                OnPropertyChanged("Priority");
            }
        }

        /// <summary>
        /// Markers start unhighlighted, and setting false on a new instance raises no event because
        /// of the equality check.
        /// </summary>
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
            }
        }

        public AnnotationMarkerFlagReadOnly()
        {
            InitializeComponent();
            // Set after InitializeComponent, so the first value goes through the setter and
            // notifies any bindings already attached by the XAML.
            FlagWidth = 4;
        }

        private void AnnotationMarkerFlagControl_Loaded(object sender, RoutedEventArgs e)
        {

        }

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            // The handler is copied to a local first, so an unsubscribe between the null test and
            // the call cannot null it out.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
