/*
 * Checks that the shared worker registry refuses a second worker whose job file path differs only
 * in letter case, and accepts it once the first is removed.
 */
using Xunit;

namespace msDorralioRender.Tests
{
    public class SingletonListTests
    {
        [Fact]
        public void OneWorkerPerJobFileInAnyCase()
        {
            WorkerClass first = new WorkerClass { JobFileName = @"C:\in\Job7.xml" };
            WorkerClass second = new WorkerClass { JobFileName = @"c:\IN\job7.XML" };

            Assert.True(SingletonList.Instance.AddWorker(first));
            Assert.False(SingletonList.Instance.AddWorker(second));
            Assert.True(SingletonList.Instance.RemoveWorker(first));
            Assert.True(SingletonList.Instance.AddWorker(second));
            // Removing the second worker keeps it from staying registered in the shared instance
            // for later tests.
            SingletonList.Instance.RemoveWorker(second);
        }
    }
}
