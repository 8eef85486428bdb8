/*
 * Runs caller code that fills in a TaskResult and turns any exception it throws into a status and
 * exception on that result instead of letting it propagate, in a synchronous and an awaitable
 * form.
 */
using System;
using System.Threading.Tasks;

namespace IXVELIO.ProgramPattern.Tasks {
    public class TaskHelper {

        /// <summary>
        /// Passing an existing result lets the action add to it; with null a new T is made. On
        /// success the status is left as the action set it.
        /// </summary>
        public static T WrapperForTaskResult<T>(Action<T> action, T result=null) where T : TaskResult, new() {

            if (result == null) {
                result = new T();
            }

            try {
                action(result);

            }
            catch (OperationCanceledException ex) {
                // This catch must come before the general one, since OperationCanceledException
                // derives from Exception and a general catch above it would make it unreachable.
                result.status = TaskResult.Status.CANCELLED;
                result.ex = ex;
            }
            catch (Exception ex) {
                result.status = TaskResult.Status.ERROR;
                result.ex = ex;
            }

            return result;
        }



        public static async Task<T> WrapperForAsyncTaskResult<T>(Func<T, Task> action, T result = null) where T : TaskResult, new() {

            if (result == null) {
                result = new T();
            }

            try {
                // Awaiting inside the try means a faulted or cancelled task returned by action is
                // caught here, not only exceptions thrown before its first await.
                await action(result);

            }
            catch (OperationCanceledException ex) {
                result.status = TaskResult.Status.CANCELLED;
                result.ex = ex;
            }
            catch (Exception ex) {
                result.status = TaskResult.Status.ERROR;
                result.ex = ex;
            }

            return result;
        }

    }
}
