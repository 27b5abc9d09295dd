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

        /// <summary>
        /// The transfer history formats its texts with String.Format: the count a caller passes shows, and a %s that no
        /// caller fills stays as it is.
        /// </summary>
        [Fact]
        public void TransferTexts_ShowTheCountTheyAreFormattedWith()
        {
            Assert.Equal("Received 3 photo(s) on %s", string.Format(ResourceLib.GetString("NPic"), 3));
            Assert.Equal("Failed to transfer 5", string.Format(ResourceLib.GetString("TransferFailDetail"), 5, 2));
        }
    }
}
