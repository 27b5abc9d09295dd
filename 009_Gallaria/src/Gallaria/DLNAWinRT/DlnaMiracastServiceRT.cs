using OpenSource.UPnP;
using OpenSource.UPnP.AV;
using System;

namespace Gallaria.DLNAWinRT
{
    /// <summary>
    /// Wraps the device's Miracast UPnP service; owns its proxy and frees it in Dispose. Its
    /// callers only create and hold it.
    /// </summary>
    internal class DlnaMiracastServiceRT : IDlnaMiracastServiceRT, IDisposable
    {
        private CpX_SM_MiraCastService MiraCastService;

        public DlnaMiracastServiceRT(UPnPDevice device)
        {
            // Takes the first matching service; throws if the device exposes none.
            MiraCastService = new CpX_SM_MiraCastService(device.GetServices(CpX_SM_MiraCastService.SERVICE_NAME)[0]);
        }

        public void Dispose()
        {
            MiraCastService.Dispose();
        }
    }
}
