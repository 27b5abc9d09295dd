using System;
using System.Threading.Tasks;
using CoreLib;
using LCService.ControlMgr;
using Xunit;

namespace InfoBoard.Tests.LCService
{
    public class ServiceEngineTests
    {
        [Fact]
        public async Task AFailedResumeDoesNotBlockTheNext()
        {
            // LastPairedDevice is a shared setting, so it is saved here and restored in finally
            // for the tests that follow.
            string saved = SettingConfigure.SettingConf.LastPairedDevice;
            try
            {
                // Paired, but the stored address is no URI: each resume is tried, and fails.
                SettingConfigure.SettingConf.LastPairedDevice = "not a uri";
                await Assert.ThrowsAsync<UriFormatException>(() => ServiceEngine.Theonly.TryResumeConnection());
                // The second call must fail the same way. A failed resume must leave nothing
                // behind that blocks or skips the next try.
                await Assert.ThrowsAsync<UriFormatException>(() => ServiceEngine.Theonly.TryResumeConnection());
            }
            finally
            {
                SettingConfigure.SettingConf.LastPairedDevice = saved;
            }
        }
    }
}
