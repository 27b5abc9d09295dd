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
    }
}
