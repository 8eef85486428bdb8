/*
 * Maps a numeric frame rate to a CommonVideoFrameRate member through the
 * CommonVideoFrameRateDataAttribute on each member. Both helpers walk the enum values in
 * declaration order and skip members without the attribute, so the first match wins.
 */
using IXVELIO.DataTypeHandle;
using System;

namespace IXVELIO.Video
{
    public class CommonVideoFrameRateDataAttribute : Attribute
    {
        public double FrameRate { get; set; }
        public bool IsDropFrame { get; set; }
        public CommonVideoFrameRateDataAttribute(double inFrameRate, bool inIsDropFrame = false)
        {
            FrameRate = inFrameRate;
            IsDropFrame = inIsDropFrame;
        }
    }

    public static class CommonVideoFrameRateHelper
    {
        public static CommonVideoFrameRate? GetCommonVideoFrameRate(double frameRate, bool isDropFrame)
        {
            CommonVideoFrameRate? result = null;

            foreach (var value in Enum.GetValues(typeof(CommonVideoFrameRate)))
            {
                var att = ((CommonVideoFrameRate)value).GetAttribute<CommonVideoFrameRateDataAttribute>();
                if (att == null)
                    continue;

                // The drop-frame flags must be equal, and then the rate must match by exact double
                // equality; any other input returns null.
                if ((isDropFrame && att.IsDropFrame) || (!isDropFrame && !att.IsDropFrame))
                {
                    if (frameRate == att.FrameRate)
                    {
                        result = (CommonVideoFrameRate)value;
                        break;
                    }
                }
            }

            return result;
        }

        public static double GetAccurateVideoFrameRate(this double frameRate)
        {
            foreach (var value in Enum.GetValues(typeof(CommonVideoFrameRate)))
            {
                var att = ((CommonVideoFrameRate)value).GetAttribute<CommonVideoFrameRateDataAttribute>();
                if (att == null)
                    continue;

                var t = att.FrameRate;
                // Ignores drop-frame. For example, 29.971 snaps to a listed 29.97, and a rate with
                // no listed value within 0.005 comes back unchanged.
                if (Math.Abs(t - frameRate) <= 0.005)
                    return t;
            }

            return frameRate;
        }
    }
}
