using MelraNix;
using Xunit;

namespace InfoBoard.Tests.MelraNix
{
    /// <summary>
    /// The rules of the main program that touch no WPF type.
    /// </summary>
    public class HelperTests
    {
        [Fact]
        public void ResolvePhoneNum_DropsSpacesAndDashesSoNumbersMatch()
        {
            // Call log entries and conversations are matched, and messages sent, by this form.
            Assert.Equal("+81901234567", "+81 90-1234-567".ResolvePhoneNum());
            Assert.Null(((string)null).ResolvePhoneNum());
        }

        [Fact]
        public void FormatByteCount_PicksTheUnit()
        {
            // The transfer history shows sizes in this form.
            Assert.Equal("512 B", Utils.FormatByteCount(512));
            Assert.Equal((1.5).ToString("N1") + " MB", Utils.FormatByteCount(1572864));
            Assert.Equal((2.0).ToString("N2") + " GB", Utils.FormatByteCount(2UL * 1073741824));
        }

        [Fact]
        public void CheckPath_CollapsesDoubledSeparators()
        {
            // A received batch's folder is opened through this.
            string s = System.IO.Path.DirectorySeparatorChar.ToString();
            Assert.Equal("a" + s + "b", Utils.CheckPath("a" + s + s + "b"));
            Assert.Equal("", Utils.CheckPath(null));
        }

        [Fact]
        public void GetUpnpErrorCode_OfAFailureWithNoResponseIsZero()
        {
            // A refused connection or a timeout while loading contacts carries no HTTP response.
            var ex = new System.Exception("call failed", new System.Net.WebException("refused", System.Net.WebExceptionStatus.ConnectFailure));
            Assert.Equal(0UL, Utils.GetUpnpErrorCode(ex));
        }
    }
}
