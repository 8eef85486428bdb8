using System;
using IXVELIO.Object;

namespace IXVELIO.ProgramPattern.Tasks
{
    /// <summary>
    /// The outcome of one run of a task: its status and the exception that ended it, if any.
    /// Derived results add their own data.
    /// </summary>
    public class TaskResult : ObjectWithNotifyChanges
    {
        /// <summary>
        /// Four outcomes. Callers spell them many ways, so the other names are aliases: every
        /// success spelling is OK, every failure or exception spelling is FAIL (TaskHelper sets
        /// ERROR when the action throws), every cancel spelling is CANCEL.
        /// </summary>
        public enum Status
        {
            NO_RESULT = 0,
            OK = 1,
            FAIL = 2,
            CANCEL = 3,

            Success = OK,
            success = OK,
            SUCCESS = OK,
            Successful = OK,
            Successed = OK,
            Completed = OK,
            Ready = OK,

            Fail = FAIL,
            FAILED = FAIL,
            Failed = FAIL,
            ERROR = FAIL,
            Error = FAIL,
            fault = FAIL,
            exception = FAIL,
            Aborted = FAIL,

            Cancel = CANCEL,
            CANCELLED = CANCEL,
        }

        Status _status = Status.NO_RESULT;
        public Status status
        {
            get { return _status; }
            set
            {
                if (_status == value) return;
                _status = value;
                OnPropertyChanged("status");
            }
        }

        Exception _ex;
        public Exception ex
        {
            get { return _ex; }
            set
            {
                if (object.Equals(_ex, value)) return;
                _ex = value;
                OnPropertyChanged("ex");
            }
        }
    }
}
