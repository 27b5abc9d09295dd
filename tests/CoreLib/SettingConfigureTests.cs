using CoreLib;
using Xunit;

namespace InfoBoard.Tests.CoreLib
{
    public class SettingConfigureTests
    {
        [Fact]
        public void DownloadPath_IsKeptPerUser()
        {
            // No stored paths, whatever an earlier run or test saved (Mono loads a saved empty value as "", not null).
            SettingConfigure.SettingConf["PhotoDownloadPath"] = null;
            SettingConfigure._currentUserName = "alice";
            SettingConfigure.SettingConf.PhotoDownloadPath = @"d:\alice";
            SettingConfigure._currentUserName = "bob";
            SettingConfigure.SettingConf.PhotoDownloadPath = @"d:\bob";

            Assert.Equal(@"d:\alice", SettingConfigure.SettingConf.GetPathValue("PhotoDownloadPath", "alice"));
            Assert.Equal(@"d:\bob", SettingConfigure.SettingConf.GetPathValue("PhotoDownloadPath"));
        }

        [Fact]
        public void DownloadPath_OfAUserWithNoEntryIsTheDefaultFolder()
        {
            // A batch received for a user who never stored a path goes to the default folder.
            SettingConfigure.SettingConf["PhotoDownloadPath"] = null;
            SettingConfigure._currentUserName = "alice";
            SettingConfigure.SettingConf.PhotoDownloadPath = @"d:\alice";

            Assert.Equal(DefaultSettingConfigure.defaultSettingcs.PhotoDownloadPath.Value,
                SettingConfigure.SettingConf.GetPathValue("PhotoDownloadPath", "carol"));
        }
    }
}
