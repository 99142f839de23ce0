using Xunit;

namespace Prototype.Business.Tests
{
    public class BuildTests
    {
        [Fact]
        public void LibraryLoads()
        {
            Assert.Equal("Prototype.Business", typeof(Prototype.Business.Model.Lib.TextOption).Assembly.GetName().Name);
        }
    }
}
