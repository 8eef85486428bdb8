/*
 * Runs a synchronous function with a parameter object on the thread pool as a TaskProcess,
 * cancelling any run still in progress when a new one is requested. The function gets the run's
 * cancellation token and has to observe it itself. The result is stored in lastResult and passed
 * to the optional callback only when IsCallingCancelToken accepts that token.
 */
using SystemPlus = IXVELIO;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace IXVELIO.ProgramPattern.Tasks
{
    public class TaskProcessWithSingleRun<T_TaskResult, T_ParamObject> : TaskProcess<T_TaskResult> where T_TaskResult : TaskResult
    {
        private Func<CancellationToken, T_ParamObject, T_TaskResult> action { get; set; }

        private Action<T_TaskResult> resultCallback { get; set; }



        public Task<T_TaskResult> ActionTask(T_ParamObject paramObject) {

            return WrapperForAsyncTask(async (process, cancelToken) => {
                // Because of ConfigureAwait(false), the rest of this lambda, including
                // resultCallback, may run on a thread-pool thread, so a callback that touches UI
                // has to marshal itself.
                T_TaskResult taskResult = await InternalActionTask(cancelToken, paramObject).ConfigureAwait(false);

                if (process.IsCallingCancelToken(cancelToken)) {
                    process.lastResult = taskResult;
                    resultCallback?.Invoke(taskResult);
                }

                return taskResult;
            });

        }

        private Task<T_TaskResult> InternalActionTask(CancellationToken cancelToken, T_ParamObject paramObject) {

            // The token is handed to the function but not to Task.Run, so the function still
            // starts even if the token is already cancelled.
            return Task.Run(() => {
                return action.Invoke(cancelToken, paramObject);
            });
        }





        public TaskProcessWithSingleRun(Func<CancellationToken, T_ParamObject, T_TaskResult> inAction, Action<T_TaskResult> inResultCallback) {
            this.action = inAction;
            this.resultCallback = inResultCallback;
        }

        public async Task<T_TaskResult> RunActionTaskAsync(T_ParamObject paramObject) {
            if (this.isRunning) {
                Cancel();
            }

            return await ActionTask(paramObject).ConfigureAwait(false);
        }
    }
}
