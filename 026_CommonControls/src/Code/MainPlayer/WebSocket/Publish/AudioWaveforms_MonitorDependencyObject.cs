/*
 * Holds the settings of a waveform view as WPF dependency properties: an int range, an
 * AudioSource, three visibility flags, two colors and a flag for starting loudness measurement
 * automatically. Each property has a static change callback, registered in its metadata, that
 * raises PropertyChanged for writes from any source. Each also has a CLR wrapper that ignores
 * equal values, stores with SetValue and raises PropertyChanged a second time. No defaults are
 * registered, so the ints start at 0, the flags at false and the colors at default(Color).
 */
using CommonControls.Code.MainPlayer.Data;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.ComponentModel;
using Xceed.Wpf.Toolkit;
using static CommonControls.Code.MainPlayer.Data.AXPlayerController;
namespace CommonControls.Code.MainPlayer.WebSocket.Publish
{
    /// <summary>
    /// Every wrapper reads and writes through the dependency property system, so it must run on the
    /// object's owning thread. Listeners receive the CLR property name as the event argument.
    /// </summary>
    public class AudioWaveforms_MonitorDependencyObject : DependencyObject, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public virtual void OnPropertyChanged(String propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// This static callback is shared by all instances: d is the instance whose rangeMax
        /// changed, and when the cast back to this class fails the call ends without notifying.
        /// </summary>
        private static void OnRangeMaxChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

            var owner = d as AudioWaveforms_MonitorDependencyObject;
            if (owner is null)
            {
                return;
            }
            owner.OnPropertyChanged("rangeMax");
        }
        public static readonly DependencyProperty rangeMaxProperty = DependencyProperty.Register("rangeMax", typeof(int), typeof(AudioWaveforms_MonitorDependencyObject), new FrameworkPropertyMetadata(OnRangeMaxChanged));
        public int rangeMax
        {
            get
            {
                return (int)GetValue(rangeMaxProperty);
            }
            set
            {
                // rangeMax and rangeMin are independent, and nothing keeps rangeMin below
                // rangeMax. A caller that sets both causes two separate notification rounds, and
                // between them a listener can see the new max paired with the old min.
                if (rangeMax == value)
                {
                    return;
                }
                SetValue(rangeMaxProperty, value);
                OnPropertyChanged("rangeMax");
            }
        }

        private static void OnRangeMinChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

            var owner = d as AudioWaveforms_MonitorDependencyObject;
            if (owner is null)
            {
                return;
            }
            owner.OnPropertyChanged("rangeMin");
        }
        public static readonly DependencyProperty rangeMinProperty = DependencyProperty.Register("rangeMin", typeof(int), typeof(AudioWaveforms_MonitorDependencyObject), new FrameworkPropertyMetadata(OnRangeMinChanged));
        public int rangeMin
        {
            get
            {
                return (int)GetValue(rangeMinProperty);
            }
            set
            {
                if (rangeMin == value)
                {
                    return;
                }
                SetValue(rangeMinProperty, value);
                OnPropertyChanged("rangeMin");
            }
        }

        private static void OnAudioSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

            var owner = d as AudioWaveforms_MonitorDependencyObject;
            if (owner is null)
            {
                return;
            }
            owner.OnPropertyChanged("audioSource");
        }
        public static readonly DependencyProperty audioSourceProperty = DependencyProperty.Register("audioSource", typeof(AudioSource), typeof(AudioWaveforms_MonitorDependencyObject), new FrameworkPropertyMetadata(OnAudioSourceChanged));
        public AudioSource audioSource
        {
            get
            {
                return (AudioSource)GetValue(audioSourceProperty);
            }
            set
            {
                // The check uses the == of AudioSource, so it is only as strict as that type's
                // equality; an equal value returns here without storing or notifying.
                if (audioSource == value)
                {
                    return;
                }
                SetValue(audioSourceProperty, value);
                OnPropertyChanged("audioSource");
            }
        }

        private static void OnShowInLogScaleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

            var owner = d as AudioWaveforms_MonitorDependencyObject;
            if (owner is null)
            {
                return;
            }
            owner.OnPropertyChanged("showInLogScale");
        }
        public static readonly DependencyProperty showInLogScaleProperty = DependencyProperty.Register("showInLogScale", typeof(bool), typeof(AudioWaveforms_MonitorDependencyObject), new FrameworkPropertyMetadata(OnShowInLogScaleChanged));
        public bool showInLogScale
        {
            get
            {
                return (bool)GetValue(showInLogScaleProperty);
            }
            set
            {
                // From the default false, setting true stores it and raises showInLogScale twice,
                // once from OnShowInLogScaleChanged and once below. Setting true again does
                // nothing.
                if (showInLogScale == value)
                {
                    return;
                }
                SetValue(showInLogScaleProperty, value);
                OnPropertyChanged("showInLogScale");
            }
        }

        private static void OnShowLoudnessOverlayChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

            var owner = d as AudioWaveforms_MonitorDependencyObject;
            if (owner is null)
            {
                return;
            }
            owner.OnPropertyChanged("showLoudnessOverlay");
        }
        public static readonly DependencyProperty showLoudnessOverlayProperty = DependencyProperty.Register("showLoudnessOverlay", typeof(bool), typeof(AudioWaveforms_MonitorDependencyObject), new FrameworkPropertyMetadata(OnShowLoudnessOverlayChanged));
        /// <summary>
        /// Stored separately from showLoudnessOverlay, so turning one flag on leaves the other
        /// unchanged.
        /// </summary>
        public bool showLoudnessOverlay
        {
            get
            {
                return (bool)GetValue(showLoudnessOverlayProperty);
            }
            set
            {
                if (showLoudnessOverlay == value)
                {
                    return;
                }
                SetValue(showLoudnessOverlayProperty, value);
                OnPropertyChanged("showLoudnessOverlay");
            }
        }

        private static void OnShowLoudnessPanelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

            var owner = d as AudioWaveforms_MonitorDependencyObject;
            if (owner is null)
            {
                return;
            }
            owner.OnPropertyChanged("showLoudnessPanel");
        }
        public static readonly DependencyProperty showLoudnessPanelProperty = DependencyProperty.Register("showLoudnessPanel", typeof(bool), typeof(AudioWaveforms_MonitorDependencyObject), new FrameworkPropertyMetadata(OnShowLoudnessPanelChanged));
        public bool showLoudnessPanel
        {
            get
            {
                return (bool)GetValue(showLoudnessPanelProperty);
            }
            set
            {
                if (showLoudnessPanel == value)
                {
                    return;
                }
                SetValue(showLoudnessPanelProperty, value);
                OnPropertyChanged("showLoudnessPanel");
            }
        }

        private static void OnWaveformColor1Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

            var owner = d as AudioWaveforms_MonitorDependencyObject;
            if (owner is null)
            {
                return;
            }
            owner.OnPropertyChanged("waveformColor1");
        }
        public static readonly DependencyProperty waveformColor1Property = DependencyProperty.Register("waveformColor1", typeof(Color), typeof(AudioWaveforms_MonitorDependencyObject), new FrameworkPropertyMetadata(OnWaveformColor1Changed));
        /// <summary>
        /// Color is a struct, so the getter returns a copy; to change one channel, build a new
        /// Color and assign it so the setter can detect the change.
        /// </summary>
        public Color waveformColor1
        {
            get
            {
                return (Color)GetValue(waveformColor1Property);
            }
            set
            {
                // EqualityComparer<Color>.Default compares the two colors by value, so assigning a
                // color equal to the stored one returns without storing or raising an event.
                if (EqualityComparer<Color>.Default.Equals(waveformColor1, value))
                {
                    return;
                }
                SetValue(waveformColor1Property, value);
                OnPropertyChanged("waveformColor1");
            }
        }

        private static void OnWaveformColor2Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

            var owner = d as AudioWaveforms_MonitorDependencyObject;
            if (owner is null)
            {
                return;
            }
            owner.OnPropertyChanged("waveformColor2");
        }
        public static readonly DependencyProperty waveformColor2Property = DependencyProperty.Register("waveformColor2", typeof(Color), typeof(AudioWaveforms_MonitorDependencyObject), new FrameworkPropertyMetadata(OnWaveformColor2Changed));
        /// <summary>
        /// Kept with the same rules as waveformColor1 and not linked to it, so updating both colors
        /// produces two separate notification rounds.
        /// </summary>
        public Color waveformColor2
        {
            get
            {
                return (Color)GetValue(waveformColor2Property);
            }
            set
            {
                if (EqualityComparer<Color>.Default.Equals(waveformColor2, value))
                {
                    return;
                }
                SetValue(waveformColor2Property, value);
                OnPropertyChanged("waveformColor2");
            }
        }

        private static void OnAutoStartLoudnessMeasurementPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

            var owner = d as AudioWaveforms_MonitorDependencyObject;
            if (owner is null)
            {
                return;
            }
            owner.OnPropertyChanged("autoStartLoudnessMeasurement");
        }
        /// <summary>
        /// Its callback name ends in Property, unlike the others, but it is wired the same way; the
        /// string raised must stay autoStartLoudnessMeasurement so that listeners can match it.
        /// </summary>
        public static readonly DependencyProperty autoStartLoudnessMeasurementProperty = DependencyProperty.Register("autoStartLoudnessMeasurement", typeof(bool), typeof(AudioWaveforms_MonitorDependencyObject), new FrameworkPropertyMetadata(OnAutoStartLoudnessMeasurementPropertyChanged));
        public bool autoStartLoudnessMeasurement
        {
            get
            {
                return (bool)GetValue(autoStartLoudnessMeasurementProperty);
            }
            set
            {
                // Only a real change of the flag is reported. Assigning true while it is already
                // true raises nothing, so a repeated assignment cannot serve as a signal to
                // listeners.
                if (autoStartLoudnessMeasurement == value)
                {
                    return;
                }
                SetValue(autoStartLoudnessMeasurementProperty, value);
                OnPropertyChanged("autoStartLoudnessMeasurement");
            }
        }

    }
}
