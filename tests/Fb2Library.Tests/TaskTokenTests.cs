using System;
using Fb2Library.Services;
using Xunit;

namespace Fb2Library.Tests
{
    public class TaskTokenTests
    {
        [Fact]
        public void SubTaskFillsItsShareOfTheParentAndFollowsItsHeaderAndCancellation()
        {
            var task = new TaskToken("Import", 120, true);
            task.Step(30);

            // From the first sub-task on the parent counts in percent: 30 of 120 is 25.
            // A text header is wrapped in a TaskHeader that follows the sub-task.
            ITaskToken subTask = task.BeginTask("Reading the catalog", 10, 30);
            Assert.Equal(25, task.ProgressValue);
            Assert.Same(subTask, task.ActiveSubTask);
            var header = (TaskHeader)((AbstractTaskToken.SubTaskToken)subTask).Header;
            Assert.Equal("Reading the catalog", header.TaskName);
            Assert.Same(subTask, header.Entity);

            subTask.Step(5);
            Assert.Equal(40, task.ProgressValue);
            Assert.Equal(5, ((IProgessStatus)header.Entity).ProgressValue);

            bool subTaskCanceled = false;
            subTask.TaskCanceled += (sender, e) => subTaskCanceled = true;
            task.Cancel();
            Assert.True(subTaskCanceled);
            Assert.True(subTask.CancellationPending);

            // Ending the sub-task hands the parent the rest of its 30 units.
            subTask.Dispose();
            Assert.Equal(55, task.ProgressValue);
            Assert.Null(task.ActiveSubTask);
            task.EndTask();
        }
    }
}
