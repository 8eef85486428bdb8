/*
 * A job pairs one CurioTaskSettings with a list of task settings, and TaskSettings is the base
 * class that every per-task settings type derives from, carrying its taskType.
 */
using CommonControls.Code.MainPlayer.ApplicationSettings;
using static Captions_Decoder.ScenaristClosedCaption;
using System.Collections.Generic;
using Xceed.Wpf.AvalonDock;

namespace CommonControls.Code.QCEye.Templates
{
    public class JobSettings
    {
        public CurioTaskSettings CurioTaskSettings { get; set; }
        public List<TaskSettings> TaskSettings { get; set; }
    }

    public class TaskSettings
    {
        public static string EncryptionKey = "<ENCRYPTION_KEY_PLACEHOLDER>";

        public TaskType taskType { get; set; }

    }

}
