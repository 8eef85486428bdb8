/*
 * Formats video size and frame rate as short text, doubling the rate for interlaced video: 1920,
 * 1080, interlaced, 29.97 gives "1920 x 1080 @ i59.94", and progressive 25 gives "p25.00" as the
 * rate part. F2 formatting follows the current culture's decimal separator.
 */
namespace CommonControls.Controls.MainPlayer.StatusPanel
{
  public class ConverterHelper
  {
    #region Video
    public static string GetVideoFormatDescription(int width, int height, bool isInterlaced, double frameRate)
    {
      return string.Format("{0} x {1} @ {2}{3}",
                           width,
                           height,
                           (isInterlaced ? "i" : "p"),
                           (isInterlaced ? 2.0 * frameRate : frameRate).ToString("F2")
                          );
    }

    public static string GetFrameRateDescription(bool isInterlaced, double frameRate)
    {
      return string.Format("{0}{1}",
                           isInterlaced ? "i" : "p",
                           (isInterlaced ? 2.0 * frameRate : frameRate).ToString("F2")
                          );
    }
    #endregion
  }
}
