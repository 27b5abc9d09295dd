using AppResouceLibrary;
using Xunit;

namespace InfoBoard.Tests.AppResouceLibrary
{
    public class ResourceLibTests
    {
        [Fact]
        public void GetString_FindsKeyInDefaultTableAndFallsBackToUnknownKey()
        {
            Assert.Equal("Call Ended", ResourceLib.GetString("CallEnded"));
            Assert.Equal("NoSuchKey", ResourceLib.GetString("NoSuchKey"));
        }

        [Fact]
        public void GetString_WithLanguageFallsBackFromEmptyJapaneseValue()
        {
            Assert.Equal("Call Ended", ResourceLib.GetString("CallEnded", "ja-JP"));
        }
    }
}
