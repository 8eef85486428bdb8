/*
 * Converts a frame number between frame rates by dividing by the source rate, multiplying by the
 * target rate and rounding.
 */
using System;

namespace CommonControls.Code.MainPlayer.DataTypeHandle
{
    public static class VideoUtilExtensions
    {
        #region Convert frame no
        public static long ConvertFrameNo(this long frameNo, double fromFrameRate, double toFrameRate)
        {
            // For example, frame 1 converted from 2 to 1 fps gives 0.5, which rounds up to 1.
            return (long)Math.Round((double)(frameNo / fromFrameRate * toFrameRate), MidpointRounding.AwayFromZero);
        }
        #endregion
    }
}
