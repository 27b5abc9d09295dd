using System.Collections.Generic;
using System.Linq;
using CoreLib;
using Xunit;

namespace InfoBoard.Tests.CoreLib
{
    public class SortAndJsonTests
    {
        [Fact]
        public void SortStrComparer_OrdersNumbersByValueAndIgnoresCase()
        {
            // "file10" sorts after "File2" because digit runs compare by value, and letter case is
            // ignored.
            var names = new[] { "file10.jpg", "File2.jpg", "file1.jpg", "album" };

            var sorted = names.OrderBy(name => name, new SortStrComparer()).ToArray();

            Assert.Equal(new[] { "album", "file1.jpg", "File2.jpg", "file10.jpg" }, sorted);
        }

        [Fact]
        public void Json_UrlEncodedTextParsesBackToTheObject()
        {
            var paths = new Dictionary<string, string> { { "alice", @"d:\photos & videos+1" } };

            // With true, the text is URL-encoded, so no raw "&" appears, and parse must decode it
            // back.
            string text = JSON.stringify(paths, true);

            Assert.DoesNotContain("&", text);
            Assert.Equal(paths, JSON.parse<Dictionary<string, string>>(text));
        }
    }
}
