/*
 * Wraps an asynchronous function as a TaskProcess in which starting a new run first cancels one
 * that is still running. Each run passes its cancellation token and a parameter object to the
 * function. Only a run that passes the IsCallingCancelToken check stores its result in lastResult
 * and reports it to the optional callback.
 */
using SystemPlus = IXVELIO;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace IXVELIO.ProgramPattern.Tasks
{
    public class TaskProcessForAsyncFuncWithSingleRun<T_TaskResult, T_ParamObject> : TaskProcess<T_TaskResult> where T_TaskResult : TaskResult
    {
        private Func<CancellationToken, T_ParamObject, Task<T_TaskResult>> action { get; set; }
        private Action<T_TaskResult> resultCallback { get; set; }



        public Task<T_TaskResult> ActionTask(T_ParamObject paramObject) {

            return WrapperForAsyncTask(async (process, cancelToken) => {

                // The function is invoked directly, not through Task.Run, so it runs on the
                // caller's thread up to its first await; without ConfigureAwait(false), the code
                // after this await resumes on the captured context if there is one.
                var taskResult = await action.Invoke(cancelToken, paramObject);

                // The task returns taskResult either way; only the storing and the callback depend
                // on this check.
                if (process.IsCallingCancelToken(cancelToken)) {
                    process.lastResult = taskResult;
                    resultCallback?.Invoke(taskResult);
                }

                return taskResult;
            });
        }




        public TaskProcessForAsyncFuncWithSingleRun(Func<CancellationToken, T_ParamObject, Task<T_TaskResult>> inAction, Action<T_TaskResult> inResultCallback) {
            this.action = inAction;
            this.resultCallback = inResultCallback;
        }

        public async Task<T_TaskResult> RunActionTaskAsync(T_ParamObject paramObject) {
            // A running process is cancelled before the new run starts; the older task is not
            // awaited here, so it may still complete afterwards.
            if (this.isRunning) {
                Cancel();
            }

            return await ActionTask(paramObject);
        }
    }
}
