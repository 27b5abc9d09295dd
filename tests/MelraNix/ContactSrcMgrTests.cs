using CoreLib;
using MelraNix;
using Xunit;

namespace InfoBoard.Tests.MelraNix
{
    public class ContactSrcMgrTests
    {
        [Fact]
        public void ReplacingAContactInAll_SwapsItInTheListsShownFromIt()
        {
            var mgr = new ContactSrcMgr();
            var oldOne = new ContactItem { Name = "Alice" };
            var newOne = new ContactItem { Name = "Alicia" };
            mgr.All.Add(oldOne);
            mgr.SearchResult.Add(oldOne);

            // How UpdateContactAsync writes an edited contact back.
            mgr.All[0] = newOne;

            // Both lists follow All, so replacing an element of All replaces it in each, with no
            // separate update.
            Assert.Equal(new[] { newOne }, mgr.AllWithouIndex);
            Assert.Equal(new[] { newOne }, mgr.SearchResult);
        }
    }
}
