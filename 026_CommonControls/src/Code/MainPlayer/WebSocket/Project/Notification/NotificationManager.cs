/*
 * Sends the QC report notification for the currently opened project, using managers reached
 * through the shared WampHostManager. SendNotificationForQCReport checks its parameters, then
 * checks that a project is open. It then requires either that all QC data is ready or that the
 * caller has given an explicit choice about unready data. After that it awaits the project
 * manager's notification task. Outcomes come back in a SendNotificationForQCReport_Result with a
 * success flag, an error code and a message. Exceptions raised inside the try block are folded
 * into that result instead of being rethrown.
 */
using CommonControls.Code.MainPlayer.AnnotationProject;
using System;
using System.Threading.Tasks;

namespace CommonControls.Code.MainPlayer.WebSocket.Project.Notification
{
    public class NotificationManager
    {
        private WampHostManager wampHostManager;

        #region Static Methods
        #endregion

        //===========================================================================================================
        #region Public Methods
        public NotificationManager(WampHostManager inWampHostManager)
        {
            wampHostManager = inWampHostManager;
        }


        /// <summary>
        /// The three managers are read before the try block, so an exception there reaches the
        /// caller instead of landing in the result. Inside the try block, checks run in the order
        /// params, open project, readiness, and the first one that fails returns its own code.
        /// </summary>
        public async Task<SendNotificationForQCReport_Result> SendNotificationForQCReport(SendNotificationForQCReport_Param param)
        {
            var rs = new SendNotificationForQCReport_Result();
            var annotationProjectManager = wampHostManager.annotationProjectManager;
            var qcReportManager = annotationProjectManager.qcReportManager;
            var projectManager = annotationProjectManager.projectManager;

            try
            {
                if (param == null)
                {
                    rs.ErrorCode = SendNotificationForQCReport_Result.eErrorCode.InvalidParams;
                    rs.ErrMsg = "Please provide valid params.";
                    return rs;
                }

                var ignoreDataWhichIsNotReady = param.ignoreDataWhichIsNotReady;


                if (annotationProjectManager.projectManager.currentProject == null)
                {
                    rs.ErrorCode = SendNotificationForQCReport_Result.eErrorCode.NoOpenedProject;
                    rs.ErrMsg = "Please open project first.";
                    return rs;
                }

                // A null flag means the caller has not decided how to treat unready data. While
                // any data is unready, the request is refused with
                // ConfirmRequireWhenAllDataIsNotReady until an explicit true or false is passed.
                if (!qcReportManager.AllDataIsReady && !ignoreDataWhichIsNotReady.HasValue)
                {
                    rs.ErrorCode = SendNotificationForQCReport_Result.eErrorCode.ConfirmRequireWhenAllDataIsNotReady;
                    rs.ErrMsg = "Some data is not ready yet.";
                    return rs;
                }
                // Ready data forces the flag to false, which also gives it a value, so the .Value
                // read below cannot throw. For example, ready data with null becomes false, and
                // unready data with true stays true.
                if (qcReportManager.AllDataIsReady)
                {
                    ignoreDataWhichIsNotReady = false;
                }

                var sendNoticationForQcReportTaskResult = await projectManager.sendNoticationForQcReportProcess.RunActionTaskAsync(new ProjectsManager.SendNoticationForQcReportParam() { ignoreDataWhichIsNotReady = ignoreDataWhichIsNotReady.Value });
                // A non-success task status only becomes SendingError when SendNotificationResult
                // is missing or its Success is not true. A failed task whose inner result reports
                // success falls through to Success = true.
                if (sendNoticationForQcReportTaskResult.status != IXVELIO.ProgramPattern.Tasks.TaskResult.Status.Success)
                {
                    if (sendNoticationForQcReportTaskResult.SendNotificationResult?.Success != true)
                    {
                        rs.ErrorCode = SendNotificationForQCReport_Result.eErrorCode.SendingError;
                        rs.ErrMsg = sendNoticationForQcReportTaskResult.SendNotificationResult?.ErrMsg;
                        return rs;
                    }
                }

                rs.Success = true;
            }
            catch (Exception ex)
            {
                // Only the message is kept; Success stays false and ErrorCode stays Unknown.
                rs.ErrMsg = ex.Message;
            }

            return rs;
        }
        #endregion

        //===========================================================================================================
        #region Private Methods
        #endregion

        //===========================================================================================================
        #region Child Classes
        public class SendNotificationForQCReport_Result
        {
            public bool Success { get; set; }
            public eErrorCode ErrorCode { get; set; }
            public string ErrMsg { get; set; }

            /// <summary>
            /// Unknown is the first member, so it is the enum's zero value and the default
            /// ErrorCode of a new result.
            /// </summary>
            public enum eErrorCode
            {
                Unknown,
                InvalidParams,
                NoOpenedProject,
                ConfirmRequireWhenAllDataIsNotReady,
                SendingError,
            }
        }

        public class SendNotificationForQCReport_Param
        {
            /// <summary>
            /// Null means no decision yet. The value only matters while some QC data is not ready,
            /// because ready data forces it to false.
            /// </summary>
            public bool? ignoreDataWhichIsNotReady;

        }
        #endregion

    }

}
