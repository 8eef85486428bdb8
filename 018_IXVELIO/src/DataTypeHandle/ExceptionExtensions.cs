/*
 * Walks an exception chain outward to inward, starting with the exception itself.
 */
using System;
using System.Collections.Generic;

namespace IXVELIO.DataTypeHandle
{
    public static class ExceptionExtensions 
    {
        public static IEnumerable<Exception> GetAllInnerExceptionsAndSelf(this Exception exception) { while (exception != null) { yield return exception; exception = exception.InnerException; } }

    }
}
