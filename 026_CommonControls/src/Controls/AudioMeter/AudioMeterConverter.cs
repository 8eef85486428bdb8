/*
 * Supplies WPF binding converters for an audio meter that mostly work through side effects: apart
 * from ChannelNoDisplayConverter they return null and instead build, position or assign
 * DataContext to controls on a channel-info canvas, or write render sizes into the meter. The
 * info-control converters first make the canvas hold exactly VisibleChannels child controls, then
 * place each one from the render parameters, then call SetDataContext, which maps a child index
 * plus VisibleChannelStartNo to a matching channel in _Data. The size converters choose a render
 * width or height holding a whole number of pixels per unit of the meter's inclusive range. Every
 * ConvertBack throws, so these bindings must be one-way.
 */
using IXVELIO;
using IXVELIO.DataTypeHandle;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Animation;

namespace CommonControls.Controls.AudioMeter
{
    public class ChannelNoDisplayConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return null;

            // A Channel contributes its DataChannelNo; anything else goes through Convert.ToInt32,
            // which throws on text that is not a number. Either way the zero-based number is shown
            // one-based, so DataChannelNo 0 displays as 1.
            var channelNo = 0;
            var channel = value as AudioMeter.Channel;
            if (channel != null)
            {
                channelNo = channel.DataChannelNo;
            }
            else
            {
                channelNo = System.Convert.ToInt32(value);
            }
            return channelNo + 1;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class ChannelInfoSetDataContextConverter : IMultiValueConverter
    {
        /// <summary>
        /// Maps a canvas child to a meter channel. For example, index 2 with VisibleChannelStartNo
        /// 4 targets channel 6: if _Data holds an item with DataChannelNo 6, the first such item
        /// becomes the DataContext; otherwise the control gets the string "6".
        /// </summary>
        public static void SetDataContext(Control c, AudioMeter audioMeter, int index)
        {
            var targetIdx = index + audioMeter.VisibleChannelStartNo;
            var data = audioMeter._Data.FirstOrDefault(d => d.DataChannelNo == targetIdx);
            if (data != null)
            {
                c.DataContext = data;
            }
            else
            {
                c.DataContext = (index + audioMeter.VisibleChannelStartNo).ToString();
            }
        }

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Fewer than three values returns null without touching the canvas.
            if (values.IsNullOrEmpty() || values.Count() < 3)
                return null;

            //이벤트 트리거에서 전달된 sender
            var infoCanvas = values[0] as Canvas;
            if (infoCanvas == null)
                return null;

            var audioMeter = values[1] as AudioMeter;
            if (audioMeter == null)
                return null;

            // OfType keeps only Control children, so the index i passed to SetDataContext counts
            // controls only, not other child elements.
            var infoControlChildrenControls = (from control in infoCanvas.Children.OfType<Control>() select control);
            for (var i = 0; i < infoControlChildrenControls.Count(); i++)
            {
                SetDataContext(infoControlChildrenControls.ElementAt(i), audioMeter, i);
            }

            // The result is unused; the work is the DataContext assignments above.
            return null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class HorizontalChannelInfoControlConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values.IsNullOrEmpty() || values.Count() < 4)
                return null;

            //이벤트 트리거에서 전달된 sender
            var infoCanvas = values[0] as Canvas;
            if (infoCanvas == null)
                return null;

            var audioMeter = values[1] as AudioMeter;
            if (audioMeter == null)
                return null;

            var renderParam = values[2] as AudioMeterRenderer.RenderHorizontalParam;
            if (renderParam == null)
                return null;

            var controlStyle = values[3] as Style;
            if (controlStyle == null)
                return null;

            {
                var visibleChannels = audioMeter.VisibleChannels;
                // Grows the canvas up to VisibleChannels, adding controls styled with the bound
                // style. For example, 2 children and 5 visible channels add 3 controls.
                for (var i = infoCanvas.Children.Count; i < visibleChannels; i++)
                {
                    var aControl = new Control
                    {
                        Style = controlStyle
                    };
                    infoCanvas.Children.Add(aControl);
                }
                // The i-- and i++ cancel out, so i stays at visibleChannels and each pass removes
                // the child at that index until Count equals visibleChannels. For example, 7
                // children with 5 visible remove index 5 twice.
                for (var i = visibleChannels; i < infoCanvas.Children.Count; i--, i++)
                {
                    infoCanvas.Children.RemoveAt(i);
                }

                var infoControlChildrenControls = (from control in infoCanvas.Children.OfType<Control>() select control);
                for (var i = 0; i < infoControlChildrenControls.Count(); i++)
                {
                    var aControl = infoControlChildrenControls.ElementAt(i);
                    // Children beyond the render channel list keep their previous height and
                    // position but still receive a DataContext.
                    if (i < renderParam.RenderChannels.Count)
                    {
                        var renderChannel = renderParam.RenderChannels[i];
                        // Each label gets one channel row's height and the channel's vertical
                        // offset, so it lines up with the rendered bar.
                        aControl.Height = renderParam.UnitHeight;
                        aControl.SetValue(Canvas.TopProperty, renderChannel.OffsetY);
                    }
                    ChannelInfoSetDataContextConverter.SetDataContext(aControl, audioMeter, i);
                }
            }

            return null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class VerticalChannelInfoControlConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values.IsNullOrEmpty() || values.Count() < 4)
                return null;

            //이벤트 트리거에서 전달된 sender
            var infoCanvas = values[0] as Canvas;
            if (infoCanvas == null)
                return null;

            var audioMeter = values[1] as AudioMeter;
            if (audioMeter == null)
                return null;

            var renderParam = values[2] as AudioMeterRenderer.RenderVerticalParam;
            if (renderParam == null)
                return null;

            var controlStyle = values[3] as Style;
            if (controlStyle == null)
                return null;

            {
                var visibleChannels = audioMeter.VisibleChannels;
                for (var i = infoCanvas.Children.Count; i < visibleChannels; i++)
                {
                    var aControl = new Control
                    {
                        Style = controlStyle
                    };
                    infoCanvas.Children.Add(aControl);
                }
                for (var i = visibleChannels; i < infoCanvas.Children.Count; i--, i++)
                {
                    infoCanvas.Children.RemoveAt(i);
                }

                var infoControlChildrenControls = (from control in infoCanvas.Children.OfType<Control>() select control);
                for (var i = 0; i < infoControlChildrenControls.Count(); i++)
                {
                    var aControl = infoControlChildrenControls.ElementAt(i);
                    if (i < renderParam.RenderChannels.Count)
                    {
                        var renderChannel = renderParam.RenderChannels[i];
                        // The vertical layout sizes by width and positions by Left, mirroring the
                        // horizontal converter's height and Top.
                        aControl.Width = renderParam.UnitWidth;
                        aControl.SetValue(Canvas.LeftProperty, renderChannel.OffsetX);
                    }
                    ChannelInfoSetDataContextConverter.SetDataContext(aControl, audioMeter, i);
                }
            }

            return null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class HorizontalRenderSizeConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values.IsNullOrEmpty() || values.Count() < 3)
                return null;

            var audioMeter = values[0] as AudioMeter;
            if (audioMeter == null)
                return null;

            // Values that are not GridLength become null through as and add nothing;
            // GridLength.Value is the raw number whatever its unit.
            double outerWidth = 0;
            var tickBarWidth = values[1] as GridLength?;
            if (tickBarWidth.HasValue)
            {
                outerWidth += tickBarWidth.Value.Value;
            }

            var channelInfoWidth = values[2] as GridLength?;
            if (channelInfoWidth.HasValue)
            {
                outerWidth += channelInfoWidth.Value.Value;
            }

            var exceptOuterWidth = audioMeter.ActualWidth - outerWidth;
            // The range is inclusive, so Minimum 0 and Maximum 99 give 100 units.
            var range = audioMeter.Maximum - audioMeter.Minimum + 1;
            var testWidth = exceptOuterWidth / range;
            // Each unit gets at least 2 pixels, so a small control can get a render width larger
            // than its actual width.
            if (testWidth < 2.0)
                testWidth = 2.0;
            // Truncating to whole pixels per unit keeps every unit the same width. For example,
            // ActualWidth 380 with 20 tick bar and 10 info gives 350 inner; 350 / 100 units is
            // 3.5, truncated to 3, so width 300 and RenderWidth 330. With 150 inner, 1.5 is raised
            // to 2, giving 200 and RenderWidth 230.
            var width = ((int)testWidth) * range;
            audioMeter.Horizontal_RenderSize.RenderWidth = width + outerWidth;

            return null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class VerticalRenderSizeConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values.IsNullOrEmpty() || values.Count() < 3)
                return null;

            var audioMeter = values[0] as AudioMeter;
            if (audioMeter == null)
                return null;

            double outerHeight = 0;
            var tickBarHeight = values[1] as GridLength?;
            if (tickBarHeight.HasValue)
            {
                outerHeight += tickBarHeight.Value.Value;
            }

            var channelInfoHeight = values[2] as GridLength?;
            if (channelInfoHeight.HasValue)
            {
                outerHeight += channelInfoHeight.Value.Value;
            }

            var exceptOuterHeight = audioMeter.ActualHeight - outerHeight;
            var range = audioMeter.Maximum - audioMeter.Minimum + 1;
            var testHeight = exceptOuterHeight / range;
            if (testHeight < 2.0)
                testHeight = 2.0;
            var height = ((int)testHeight) * range;
            // Same arithmetic as the horizontal converter, applied to height, with the outer tick
            // bar and info heights added back on.
            audioMeter.Vertical_RenderSize.RenderHeight = height + outerHeight;

            return null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class ResourceKeys
    {
        /// <summary>
        /// ComponentResourceKey pairs the ResourceKeys type with this id, so XAML in any assembly
        /// can find the template through x:Static.
        /// </summary>
        public static readonly ComponentResourceKey ChannelNoDisplayTemplate = new ComponentResourceKey(typeof(ResourceKeys), "ChannelNoDisplayTemplate");
    }
}
