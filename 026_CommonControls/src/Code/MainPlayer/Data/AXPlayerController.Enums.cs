/*
 * Declares three enums nested in the player controller: how a screen grab is sized, which audio
 * source to use, and which stage a loading dialog shows; the file has only declarations and no
 * behavior.
 */
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Applications;
using static CommonControls.Code.MainPlayer.Data.Subtitles;
using CommonControls.Controls;
using CommonControls.Controls.CustomMessageBox;
using Newtonsoft.Json;
using IXVELIO.DataTypeHandle;
using IXVELIO.ProgramPattern;
using IXVELIO.Util;
using static IXVELIO.Util.Logger;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using Console = System.Console;
using HandleRef = System.Runtime.InteropServices.HandleRef;
using IOPath = System.IO.Path;
using JsonSerializer = Newtonsoft.Json.JsonSerializer;
using Path = System.Windows.Shapes.Path;
using TextBox = System.Windows.Controls.TextBox;
using Timer = System.Timers.Timer;

namespace CommonControls.Code.MainPlayer.Data
{
    public partial class AXPlayerController : AXPlayerWrapper
    {
        /// <summary>
        /// Members take the default values 0 for display size and 1 for actual size.
        /// </summary>
        public enum eScreenGrabMode
        {
            DISPLAY_SIZE,
            ACTUAL_SIZE
        }

        public enum AudioSource
        {
            /// <summary>
            /// Each Description attribute holds the display text for its member, which can be read
            /// through reflection on System.ComponentModel.DescriptionAttribute.
            /// </summary>
            [System.ComponentModel.Description("Default")]
            Default,

            [System.ComponentModel.Description("Input")]
            Input,

            [System.ComponentModel.Description("Output")]
            Output,
        }

        public enum LoadingDialogState
        {
            /// <summary>
            /// Implicit values run from 0 here to 3 for the Dolby Vision step; because value 0 has
            /// two names, ToString on it may give either name, so compare values.
            /// </summary>
            PREPARING_SUBTITLES,
            LOADING_FILE,
            LOADING_AUDIO_WAVEFORM,
            LOADING_DOLBY_VISION_METADATA,
            // Another version's name for the subtitle step; the member after it keeps its number.
            INITIALIZING_SUBTITLES = PREPARING_SUBTITLES,
            PROCESSING_VIDEO_DISPLAY = 5,
            /// <summary>
            /// Follows the explicit 5, so CLOSED is 6.
            /// </summary>
            CLOSED
        }
    }
}
