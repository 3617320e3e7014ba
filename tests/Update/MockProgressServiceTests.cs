using QuavoVik.Update.Business;
using Xunit;

namespace QuavoVik.Tests.Update
{
    public class MockProgressServiceTests
    {
        [Fact]
        public void RunWithoutItemsCompletesWithoutSuccess()
        {
            var progressService = new MockProgressService();

            // UpdateService passes null as the last item when the run had no items.
            progressService.Completed(null);

            Assert.True(progressService.IsCompleted);
            Assert.False(progressService.IsSuccess);
        }
    }
}
