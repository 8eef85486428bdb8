/*
 * No members of its own; inherits only taskType from TaskSettings.
 */
using CommonControls.Code.QuameRo;

namespace CommonControls.Code.QCEye.Templates
{
    public class InsightsTaskSettings : TaskSettings
    {
    }
}
