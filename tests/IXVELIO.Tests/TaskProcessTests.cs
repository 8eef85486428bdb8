using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using IXVELIO.ProgramPattern.Tasks;
using IXVELIO.Util;
using Xunit;

namespace IXVELIO.Tests
{
    public class TaskProcessTests
    {
        public class CountResult : TaskResult
        {
            public int count;
        }

        [Fact]
        public async Task SingleRunProcessReportsStatusAndPublishesTheResult()
        {
            CountResult published = null;
            var process = new TaskProcessWithSingleRun<CountResult, int>(
                (token, n) => TaskHelper.WrapperForTaskResult<CountResult>(rs =>
                {
                    rs.count = n * 2;
                    rs.status = TaskResult.Status.Success;
                }),
                rs => published = rs);

            CountResult result = await process.RunActionTaskAsync(21);

            Assert.Equal(TaskResult.Status.OK, result.status);
            Assert.Equal(42, result.count);
            Assert.Same(result, published);
            Assert.Same(result, process.lastResult);
            Assert.False(process.isRunning);
        }

        [Fact]
        public async Task ThrowingActionIsReportedAsFailureAndACancelledRunIsNotPublished()
        {
            var failing = new TaskProcessWithSingleRun<CountResult>(
                token => TaskHelper.WrapperForTaskResult<CountResult>(rs => { throw new System.InvalidOperationException("boom"); }),
                null);
            CountResult failed = await failing.RunActionTaskAsync();
            Assert.Equal(TaskResult.Status.FAIL, failed.status);
            Assert.Equal("boom", failed.ex.Message);

            var release = new ManualResetEventSlim();
            var slow = new TaskProcessWithSingleRun<CountResult>(
                token => TaskHelper.WrapperForTaskResult<CountResult>(rs =>
                {
                    release.Wait();
                    token.ThrowIfCancellationRequested();
                }),
                null);
            Task<CountResult> running = slow.RunActionTaskAsync();
            Assert.True(slow.isRunning);
            slow.Cancel();
            release.Set();

            Assert.Equal(TaskResult.Status.CANCEL, (await running).status);
            Assert.Null(slow.lastResult);
        }

        [Fact]
        public void ChildProcessSearchEndsWhenReusedIdsNameEachOtherAsParent()
        {
            var infoType = typeof(ProcessHelper).GetNestedType("ChildProcessInfo", BindingFlags.NonPublic);
            var snapshot = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(infoType));
            foreach (var (id, parentId) in new[] { (20, 10), (10, 20) })
            {
                object info = Activator.CreateInstance(infoType);
                infoType.GetField("processID").SetValue(info, id);
                infoType.GetField("parentProcessID").SetValue(info, parentId);
                snapshot.Add(info);
            }
            var ids = new List<int>();

            typeof(ProcessHelper).GetMethod("_GetChildProcessIDs", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { 10, snapshot, ids });

            Assert.Equal(new[] { 20, 10 }, ids);
        }
    }
}
