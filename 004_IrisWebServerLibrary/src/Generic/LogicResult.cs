/*
 * Base result for library operations: a success flag plus an error-message list that is always
 * created and starts empty.
 */
using System.Collections.Generic;

namespace IrisWebServerLibrary.Generic
{
    public class LogicResult
    {
        public bool Success { get; set; }

        public List<string> ErrMsgs { get; set; }

        public LogicResult()
        {
            ErrMsgs = new List<string>();
        }
    }
}
