/*
 * WPF binding converters for the audio mixer editor. They turn linear channel levels into dB text
 * or slider values, turn a pan position into left/right target channel levels and back, pick a
 * route entry for a list of output channel numbers, and read or set the invert flag of a panned
 * channel. The two multi-value converters keep the values array and the object seen in their
 * latest Convert. Their ConvertBack writes into those kept objects, so it relies on an earlier
 * Convert on the same converter instance. Pan math comes from MixingHandler_MIX_2_0, and route
 * tables come from Editor.
 */
using CommonControls.Code.MainPlayer.AudioMixerManager.Data;
using CommonControls.Code.MainPlayer.AudioMixerManager.MixingHandlers;
using IXVELIO;
using IXVELIO.Audio;
using IXVELIO.DataTypeHandle;
using IXVELIO.Object;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Windows.Data;
using CommonControls.resources;
using System.Collections.ObjectModel;
using CommonControls.Code.MainPlayer.Data;

namespace CommonControls.Controls.MainPlayer.AudioMixer.Editor
{
    public class String_LevelInDB_DisplayConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // `as double?` gives null for any boxed value that is not a double, such as an int, so
            // those values display nothing.
            double? decValue = value as double?;
            if (decValue == null) return null;
            return $"{decValue:0.00} {Strings.Unit_dB}";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class Double_Panning_TargetOutputChannelConverter : IMultiValueConverter
    {
        /// <summary>
        /// Collection from the latest Convert; ConvertBack edits its L and R entries in place.
        /// </summary>
        private ExObservableCollection<TargetOutputChannel> outputChannels { get; set; }

        /// <summary>
        /// Copy of the latest Convert input, handed back by ConvertBack with only slot 0 replaced,
        /// so the other bound sources get back what they supplied.
        /// </summary>
        private object[] prevValues { get; set; }

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            prevValues = new object[values.Count()];
            for (int i = 0; i < values.Count(); i++)
            {
                prevValues[i] = values[i];
            }

            ExObservableCollection<TargetOutputChannel> ocs = values[0] as ExObservableCollection<TargetOutputChannel>;
            outputChannels = ocs;
            // An empty channel collection reads as the centre pan value 0.
            if (ocs.IsNullOrEmpty()) return 0;

            // The left channel wins when present; the R entry is used only when there is no L
            // entry.
            TargetOutputChannel outputChannelLeft = ocs.FirstOrDefault(c => c.Label == TargetOutputChannel.ChannelLabel.L);
            if (outputChannelLeft != null)
            {
                return MixingHandler_MIX_2_0.GetPanValueFromLeftChannelLevel(outputChannelLeft.Level);
            }

            TargetOutputChannel outputChannelRight = ocs.FirstOrDefault(c => c.Label == TargetOutputChannel.ChannelLabel.R);
            if (outputChannelRight != null)
            {
                return MixingHandler_MIX_2_0.GetPanValueFromRightChannelLevel(outputChannelRight.Level);
            }

            return 0;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // The slider value must be a boxed double; the cast throws otherwise.
            double pan = (double)value;
            // Both levels come from one pan value, so L and R always stay consistent with each
            // other.
            MixingHandler_MIX_2_0.PanChannelLevels pcl = MixingHandler_MIX_2_0.GetChannelLevelsFromPanning(pan);
            double left = pcl.Left;
            double right = pcl.Right;

            // With no collection from Convert, a new one is filled and sent back in slot 0.
            if (outputChannels == null) outputChannels = new ExObservableCollection<TargetOutputChannel>();

            TargetOutputChannel outputChannelLeft = outputChannels.FirstOrDefault(c => c.Label == TargetOutputChannel.ChannelLabel.L);
            if (outputChannelLeft == null)
            {
                // Missing L or R entries are created and appended, so after ConvertBack the
                // collection holds both labels.
                outputChannelLeft = new TargetOutputChannel() { Label = TargetOutputChannel.ChannelLabel.L };
                outputChannels.Add(outputChannelLeft);
            }
            outputChannelLeft.Level = left;

            TargetOutputChannel outputChannelRight = outputChannels.FirstOrDefault(c => c.Label == TargetOutputChannel.ChannelLabel.R);
            if (outputChannelRight == null)
            {
                outputChannelRight = new TargetOutputChannel() { Label = TargetOutputChannel.ChannelLabel.R };
                outputChannels.Add(outputChannelRight);
            }
            outputChannelRight.Level = right;

            // The edited collection goes back to the source in slot 0.
            prevValues[0] = outputChannels;
            return prevValues;
        }
    }

    /// <summary>
    /// Single-channel routing: maps a list holding one output channel number to the matching entry
    /// of Editor.MIX_1_OutputChannelRoutes, and a chosen route back to a new list.
    /// </summary>
    public class MIX_1_RouteOuputChannelConverter : IValueConverter
    {
        /// <summary>
        /// Anything other than a list with exactly one element gives null, which Convert treats as
        /// "no channel".
        /// </summary>
        private ObservableCollection<int> GetRouteOutputChannelNos(object value)
        {
            if (value == null) return null;

            ObservableCollection<int> tas = value as ObservableCollection<int>;
            if (tas.IsNullOrEmpty()) return null;
            if (tas.Count != 1) return null;

            return tas;
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            ObservableCollection<int> outputChannels = GetRouteOutputChannelNos(value);
            List<OutputChannelRoute> routes = Editor.MIX_1_OutputChannelRoutes;
            if (routes == null) return null;

            // No usable channel selects the route whose channel list is empty, if the table has
            // one.
            if (outputChannels.IsNullOrEmpty())
            {
                return routes.FirstOrDefault(c => c.OutputChannelNos.IsNullOrEmpty());
            }
            else
            {
                int outputChannelNo = outputChannels.First();
                // Routes are matched on their first channel number only.
                return routes.FirstOrDefault(r => !r.OutputChannelNos.IsNullOrEmpty() && r.OutputChannelNos.First() == outputChannelNo);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            OutputChannelRoute route = value as OutputChannelRoute;
            if (route == null) return null;
            // Choosing a route without channels writes null to the source, not an empty list.
            if (route.OutputChannelNos.IsNullOrEmpty()) return null;

            // A new collection is built, so the source never shares the route's own list.
            ObservableCollection<int> outputChannels = new ObservableCollection<int>();
            outputChannels.AddRange(route.OutputChannelNos);

            return outputChannels;
        }
    }

    /// <summary>
    /// Two-channel counterpart of the converter above, using Editor.MIX_2_0_OutputChannelRoutes.
    /// </summary>
    public class MIX_2_0_RouteOuputChannelConverter : IValueConverter
    {
        private ObservableCollection<int> GetRouteOutputChannelNos(object value)
        {
            if (value == null) return null;

            ObservableCollection<int> tas = value as ObservableCollection<int>;
            if (tas.IsNullOrEmpty()) return null;
            // Only two-element lists are accepted. The list must also equal, element by element,
            // some route in MixingHandler_MIX_2_0.OutputChannelRoutes. For example, [2,3] passes
            // only if a route lists 2 then 3. Each handler route is read at index 0 and 1 and so
            // needs at least two numbers.
            if (tas.Count != 2) return null;

            foreach (var r in MixingHandler_MIX_2_0.OutputChannelRoutes)
            {
                bool equal = true;
                for (int i = 0; i < tas.Count; i++)
                {
                    if (tas[i] != r.OutputChannelNos[i])
                    {
                        equal = false;
                        break;
                    }
                }

                if (equal) return tas;
            }

            return null;
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            ObservableCollection<int> outputChannels = GetRouteOutputChannelNos(value);
            List<OutputChannelRoute> routes = Editor.MIX_2_0_OutputChannelRoutes;
            if (routes == null) return null;

            if (outputChannels.IsNullOrEmpty())
            {
                return routes.FirstOrDefault(c => c.OutputChannelNos.IsNullOrEmpty());
            }
            else
            {
                // After the pair has been validated, the lookup in the editor table compares only
                // the first number.
                int outputChannelNo = outputChannels.First();
                return routes.FirstOrDefault(r => !r.OutputChannelNos.IsNullOrEmpty() && r.OutputChannelNos.First() == outputChannelNo);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            OutputChannelRoute route = value as OutputChannelRoute;
            if (route == null) return null;
            if (route.OutputChannelNos.IsNullOrEmpty()) return null;

            ObservableCollection<int> outputChannels = new ObservableCollection<int>();
            outputChannels.AddRange(route.OutputChannelNos);

            return outputChannels;
        }
    }

    public class String_RouteOuputChannelsDescriptionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            OutputChannelRoute route = value as OutputChannelRoute;
            if (route == null || route.OutputChannelNos.IsNullOrEmpty()) return "None";
            // Channel numbers are stored zero-based and shown one-based: [0,1] becomes "Channel
            // 1,2".
            return "Channel " + route.OutputChannelNos.Select(n => (n + 1).ToString()).sJoin(",");
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Converts between a linear level and dB, with -80 dB standing for silence in both directions.
    /// </summary>
    public class Level_DB_Converter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double? d = value as double?;
            if (d == null) return null;

            // A linear 0 maps to -80 instead of negative infinity, so it lands on the bottom of a
            // dB scale.
            if (d == 0) return -80d;

            return AudioHelper.ConvertLinearToDB((double)d);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double? d = value as double?;
            if (d == null) return null;

            // Any dB value at or below -80 is written back as linear 0, matching the floor used in
            // Convert.
            if (d <= -80) return 0;

            return AudioHelper.ConvertDBToLinear((double)d);
        }
    }

    /// <summary>
    /// Read-only pan readout: a subclass picks which channel's linear level a pan value gives.
    /// Convert returns that level in dB as a double, or the string "-∞".
    /// </summary>
    public abstract class Double_Panning_ValueConverter : IValueConverter
    {
        public abstract double GetLevel(double value);
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double? decValue = value as double?;
            if (decValue == null) return null;

            double db = AudioHelper.ConvertLinearToDB(GetLevel((double)decValue));
            // A silent channel would give negative infinity, which is shown as text instead of a
            // number.
            if (double.IsNegativeInfinity(db)) return "-∞";
            return db;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class Double_Panning_LeftValueConverter : Double_Panning_ValueConverter
    {
        public override double GetLevel(double value)
        {
            return MixingHandler_MIX_2_0.GetLeftChannelLevelFromPanning(value);
        }
    }

    public class Double_Panning_RightValueConverter : Double_Panning_ValueConverter
    {
        public override double GetLevel(double value)
        {
            return MixingHandler_MIX_2_0.GetRightChannelLevelFromPanning(value);
        }
    }

    public abstract class Bool_Panning_IsInvertConverter : IMultiValueConverter
    {
        /// <summary>
        /// Input channel from the latest Convert; ConvertBack sets the invert flag on it.
        /// </summary>
        private MixingInputChannel mixingInputChannel = null;

        protected abstract TargetOutputChannel GetTargetOutputChannel(MixingInputChannel mic);

        private object[] prevValues { get; set; }

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Empty input returns false before prevValues is replaced, so the earlier copy stays.
            if (values.IsNullOrEmpty()) return false;
            prevValues = new object[values.Count()];
            for (int i = 0; i < values.Count(); i++)
            {
                prevValues[i] = values[i];
            }

            MixingInputChannel mic = values[0] as MixingInputChannel;
            mixingInputChannel = mic;
            if (mic == null) return false;

            // The subclass lookup can add missing L/R entries to mic.TargetChannels, so even a
            // Convert call can change the model.
            TargetOutputChannel outputChannel = GetTargetOutputChannel(mic);
            return outputChannel.InvertLevel;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            MixingInputChannel mic = mixingInputChannel;
            // Without a channel from Convert, nothing is changed and the stored values go back as
            // they were.
            if (mic == null) return prevValues;

            TargetOutputChannel outputChannel = GetTargetOutputChannel(mic);
            outputChannel.InvertLevel = (bool)value;
            return prevValues;
        }
    }

    public class Bool_Panning_LeftIsInvertConverter : Bool_Panning_IsInvertConverter
    {
        protected override TargetOutputChannel GetTargetOutputChannel(MixingInputChannel mic)
        {
            // A missing L entry is created with level 1 minus R's level (R 0.3 gives L 0.7). If R
            // is also missing, both are created at 0.5.
            TargetOutputChannel outputChannelLeft = mic.TargetChannels.FirstOrDefault(c => c.Label == TargetOutputChannel.ChannelLabel.L);
            TargetOutputChannel outputChannelRight = mic.TargetChannels.FirstOrDefault(c => c.Label == TargetOutputChannel.ChannelLabel.R);
            if (outputChannelLeft == null)
            {
                outputChannelLeft = new TargetOutputChannel() { Label = TargetOutputChannel.ChannelLabel.L };
                if (outputChannelRight != null)
                {
                    outputChannelLeft.Level = 1 - outputChannelRight.Level;
                }
                else
                {
                    outputChannelLeft.Level = 0.5;
                    outputChannelRight = new TargetOutputChannel() { Label = TargetOutputChannel.ChannelLabel.R, Level = 0.5 };
                    mic.TargetChannels.Add(outputChannelRight);
                }
                // The new L entry is added after any newly created R entry.
                mic.TargetChannels.Add(outputChannelLeft);
            }

            return outputChannelLeft;
        }
    }

    public class Bool_Panning_RightIsInvertConverter : Bool_Panning_IsInvertConverter
    {
        protected override TargetOutputChannel GetTargetOutputChannel(MixingInputChannel mic)
        {
            // Mirror of the left version: a missing R takes 1 minus L's level, or both are created
            // at 0.5.
            TargetOutputChannel outputChannelLeft = mic.TargetChannels.FirstOrDefault(c => c.Label == TargetOutputChannel.ChannelLabel.L);
            TargetOutputChannel outputChannelRight = mic.TargetChannels.FirstOrDefault(c => c.Label == TargetOutputChannel.ChannelLabel.R);
            if (outputChannelRight == null)
            {
                outputChannelRight = new TargetOutputChannel() { Label = TargetOutputChannel.ChannelLabel.R };
                if (outputChannelLeft != null)
                {
                    outputChannelRight.Level = 1 - outputChannelLeft.Level;
                }
                else
                {
                    outputChannelRight.Level = 0.5;
                    outputChannelLeft = new TargetOutputChannel() { Label = TargetOutputChannel.ChannelLabel.L, Level = 0.5 };
                    mic.TargetChannels.Add(outputChannelLeft);
                }
                mic.TargetChannels.Add(outputChannelRight);
            }

            return outputChannelRight;
        }
    }
}
