/*
 * Holds the device list that DeviceListMgr fills and hands out.
 */
using CoreLib.Common;

namespace CoreLib
{
    public class DeviceDataContainer
    {
        public ObservableVector _devList = new ObservableVector();
    }
}
