/*
 * A WPF user control for a decibel level slider. MinimumDB (default -80), MaximumDB (default 6)
 * and Level (default 1.0) are dependency properties, and Ticks holds the dB marks to draw. Writes
 * made through the CLR setters also raise PropertyChanged. Bindings or styles that set the
 * dependency property directly skip those setters and raise no PropertyChanged.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows.Media;

namespace CommonControls.Controls.MainPlayer.AudioMixer.LevelSlider
{
    /// <summary>
    /// Interaction logic for LevelSlider.xaml
    /// </summary>
    public partial class LevelSlider : UserControl, INotifyPropertyChanged
    {
        #region Dependency Properties
        /// <summary>
        /// Registered with plain metadata and no coercion or change callback, so nothing here keeps
        /// MinimumDB below MaximumDB or Level inside that range.
        /// </summary>
        public static readonly DependencyProperty MinimumDBProperty = 
            DependencyProperty.Register("MinimumDB", typeof(double), typeof(LevelSlider), new PropertyMetadata(-80.0));
        public double MinimumDB
        {
            get { return (double)GetValue(MinimumDBProperty); }
            set
            {
                // Exact double comparison. Assigning the current value skips both SetValue and the
                // notification.
                if (MinimumDB == value)
                    return;

                SetValue(MinimumDBProperty, value);

                OnPropertyChanged("MinimumDB");
            }
        }

        public static readonly DependencyProperty MaximumDBProperty =
            DependencyProperty.Register("MaximumDB", typeof(double), typeof(LevelSlider), new PropertyMetadata(6.0));
        public double MaximumDB
        {
            get { return (double)GetValue(MaximumDBProperty); }
            set
            {
                if (MaximumDB == value)
                    return;

                SetValue(MaximumDBProperty, value);

                OnPropertyChanged("MaximumDB");
            }
        }

        /// <summary>
        /// Level defaults to 1.0 and, like the dB bounds, has no coercion or validation in this
        /// class.
        /// </summary>
        public static readonly DependencyProperty LevelProperty =
            DependencyProperty.Register("Level", typeof(double), typeof(LevelSlider), new PropertyMetadata(1.0));
        public double Level
        {
            get { return (double)GetValue(LevelProperty); }
            set
            {
                if (Level == value)
                    return;

                SetValue(LevelProperty, value);

                OnPropertyChanged("Level");
            }
        }
        #endregion // #Dependency Properties

        #region Properties
        private DoubleCollection mTicks;
        /// <summary>
        /// A plain CLR property, not a dependency property. Only replacing the whole collection
        /// raises PropertyChanged. Adding or removing items in the existing collection raises
        /// nothing from here.
        /// </summary>
        public DoubleCollection Ticks
        {
            get { return mTicks; }
            set
            {
                if (object.Equals(mTicks, value))
                    return;

                mTicks = value;
                OnPropertyChanged("Ticks");
            }
        }

        #endregion // #Properties

        #region PropertyChanged
        /// <summary>
        /// Multicast event for property change notifications.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Called when a property is changed
        /// </summary>
        /// <param name="propertyName">The property that has a new value.</param>
        public virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion // #PropertyChanged

        #region Constructor
        public LevelSlider()
        {
            // The marks run from 6 down to -80, so the end marks match the default MaximumDB and
            // MinimumDB. Changing either bound does not rebuild this list. It is filled before
            // InitializeComponent so the collection already exists when the XAML loads.
            Ticks = new DoubleCollection
            {
                6,
                3,
                0,
                -6,
                -12,
                -18,
                -24,
                -30,
                -42,
                -80,
            };

            InitializeComponent();
        }
        #endregion // Constructor
    }
}
