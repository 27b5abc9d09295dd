/*
 * Checks the string extensions GetMagicTextIndex and ContainsPhoneNo. A match gives the index
 * where the item starts, and no match gives int.MaxValue.
 */
using LCService.Common;
using LCService.Wcf.Contract;
using Xunit;

namespace InfoBoard.Tests.LCService
{
    public class RegexHelperTests
    {
        /// <summary>
        /// The value the extensions return when the text holds no item of the kind asked for.
        /// </summary>
        private const int None = int.MaxValue;

        [Theory]
        [InlineData("mail me: taro.yamada@example.co.jp please", ClipboardItemType.Email, 9)]
        [InlineData("see http://example.com/a?b=1", ClipboardItemType.InternetURL, 4)]
        [InlineData("docs at https://example.com/x", ClipboardItemType.InternetURL, 8)]
        [InlineData("(03) 1234-5678", ClipboardItemType.Phone, 1)]
        [InlineData("東京都 千代田区丸の内1-1", ClipboardItemType.Address, 0)]
        public void GetMagicTextIndex_FindsEachKindAtItsIndex(string text, ClipboardItemType type, int index)
        {
            Assert.Equal(index, text.GetMagicTextIndex(type));
        }

        [Theory]
        [InlineData("no address here", ClipboardItemType.Email)]
        [InlineData("ftp://example.com/file", ClipboardItemType.InternetURL)]
        [InlineData("call 03 1234 5678", ClipboardItemType.Phone)]
        [InlineData("12", ClipboardItemType.Phone)]
        [InlineData("0312345678901", ClipboardItemType.Phone)]
        [InlineData("丸の内1-1 東京都", ClipboardItemType.Address)]
        [InlineData("   ", ClipboardItemType.Email)]
        public void GetMagicTextIndex_RefusesTextWithoutThatKind(string text, ClipboardItemType type)
        {
            Assert.Equal(None, text.GetMagicTextIndex(type));
        }

        [Fact]
        public void ContainsPhoneNo_FindsTheNumberInsideText()
        {
            Assert.Equal(5, "call 03-1234-5678 now".ContainsPhoneNo());
            Assert.Equal(None, "room 12".ContainsPhoneNo());
        }

        [Fact]
        public void GetMagicTextIndex_RefusesEmailWithOverlongUserName()
        {
            // Sixty-four characters before the @ are accepted, and sixty-five are refused.
            Assert.Equal(0, (new string('a', 64) + "@example.com").GetMagicTextIndex(ClipboardItemType.Email));
            Assert.Equal(None, (new string('a', 65) + "@example.com").GetMagicTextIndex(ClipboardItemType.Email));
        }
    }
}
