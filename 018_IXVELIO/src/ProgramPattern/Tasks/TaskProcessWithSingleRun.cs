/*
 * Parameterless form of the single-run task process: a synchronous function runs on the thread
 * pool with the run's cancellation token, and a new run cancels one still running. The result
 * reaches lastResult and the optional callback only when IsCallingCancelToken accepts the token.
 */
using SystemPlus = IXVELIO;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace IXVELIO.ProgramPattern.Tasks
{
    public class TaskProcessWithSingleRun<T_TaskResult> : TaskProcess<T_TaskResult> where T_TaskResult : TaskResult
    {
        private Func<CancellationToken, T_TaskResult> action { get; set; }

        private Action<T_TaskResult> resultCallback { get; set; }



        public Task<T_TaskResult> ActionTask() {

            return WrapperForAsyncTask(async (process, cancelToken) => {
                var taskResult = await InternalActionTask(cancelToken).ConfigureAwait(false);

                // Whether or not this check passes, the result is returned to whoever awaits this
                // run.
                if (process.IsCallingCancelToken(cancelToken)) {
                    process.lastResult = taskResult;
                    resultCallback?.Invoke(taskResult);
                }

                return taskResult;
            });

        }

        private Task<T_TaskResult> InternalActionTask(CancellationToken cancelToken) {

            // Task.Run is not given the token, so cancellation only takes effect where the
            // function checks it.
            return Task.Run(() => {
                return action.Invoke(cancelToken);
            });
        }




        public TaskProcessWithSingleRun(Func<CancellationToken, T_TaskResult> inAction, Action<T_TaskResult> inResultCallback) {
            this.action = inAction;
            this.resultCallback = inResultCallback;
        }

        public async Task<T_TaskResult> RunActionTaskAsync() {
            if (this.isRunning) {
                Cancel();
            }

            return await ActionTask().ConfigureAwait(false);
        }

    }
}
