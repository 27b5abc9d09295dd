/*
 * Singleton that owns the list of device tiles through one DeviceDataContainer. GetDataVector
 * first updates the local-device entry and then returns the list itself rather than a copy, so
 * later changes made here are seen by whoever holds it. ModifyAGDevice replaces entries with a
 * given UDN by one new entry at the front, DeleteAGDevice removes one entry by UDN, and AddCamera
 * appends a camera tile. The methods log their entry and exit through EventLogger.FunctionLog.
 */
using System;
using System.Linq;
using CoreLib.Common;
namespace CoreLib
{
    public class DeviceListMgr
    {
        /// <summary>
        /// Created once when the type is initialised; the private constructor keeps other instances
        /// from being made.
        /// </summary>
        private static readonly DeviceListMgr _theOneLocal = new DeviceListMgr();
        private DeviceDataContainer devDataContainer = new DeviceDataContainer();
        private object lockObj = new object();
        public static DeviceListMgr Only
        {
            get { return _theOneLocal; }
        }
        private DeviceListMgr() { }
        public void AddorRemoveLocalDevice()
        {
            EventLogger.FunctionLog("DeviceListMgr", "AddorRemoveLocalDevice", true);
            // Locks on the instance, the same monitor that ModifyAGDevice and DeleteAGDevice use,
            // and lets DeviceInformation add or remove the local entry in the list.
            lock (this)
            {
                DeviceInformation.AddorRemoveLocalDevice(devDataContainer._devList);
            }
            EventLogger.FunctionLog("DeviceListMgr", "AddorRemoveLocalDevice", false);
        }
        /// <summary>
        /// Appends a Camera tile with a localised name and an image chosen by OEM type; it takes no
        /// lock and checks for no existing camera, so two calls add two tiles. Any exception is
        /// logged and swallowed.
        /// </summary>
        public void AddCamera()
        {
			EventLogger.FunctionLog("DeviceListMgr", "AddCamera", true);
			try
			{
		        DeviceInformation device = null;
		        device = new DeviceInformation();
		        device.DisplayUIType = BindableBase.eDisplayUIType.Devices_type;
		        device.SourceDevice_Type = MediaLibraryDef.Source_Type.Camera;
		        device.DevName = AppResouceLibrary.ResourceLib.GetString("Camera");
				EventLogger.Log("DeviceListMgr class AddCamera function, had new a camera deviceinfo");
		        // The OEM type chooses between two image sets for the tile.
		        if (AirGetConfigure.ConfigureDef.AGOEMType == AirGetConfigure.OEMType.eAirGet)
		        {
		            device.SetImage(Constant._baseUri, "Images/ELREREN/hub_tiles_cam.png");
		        }
		        else
		        {
		            device.SetImage(Constant._baseUri, "Images/default/hub_tiles_camera_default.png");
		        }
				EventLogger.Log("DeviceListMgr class AddCamera function, had set an image");
		        devDataContainer._devList.Add(device);
				EventLogger.Log("DeviceListMgr class AddCamera function,had added to list");
			}
			catch (Exception ex)
            {
				EventLogger.Log("DeviceListMgr class AddCamera function got an exception =" + ex.Message);
            }
			EventLogger.FunctionLog("DeviceListMgr", "AddCamera", false);
        }
        /// <summary>
        /// Updates the local-device entry first so the returned list reflects it.
        /// </summary>
        public ObservableVector GetDataVector()
        {
            EventLogger.FunctionLog("DeviceListMgr", "GetDataVector", true);
            AddorRemoveLocalDevice();
            EventLogger.FunctionLog("DeviceListMgr", "GetDataVector", false);
            return devDataContainer._devList;
        }
        public void ModifyAGDevice(string devname, string devUdn)
        {
            EventLogger.FunctionLog("DeviceListMgr", "ModifyAGDevice", true);
            lock (this)
            {
                try
                {
                    // A null or empty UDN changes nothing.
                    if (string.IsNullOrEmpty(devUdn))
                    {
                        return;
                    }
                    //remove same device
                    if (devDataContainer._devList.Count > 0)
                    {
                        // Walks backwards so that Remove does not shift entries still to be
                        // visited; every entry with this UDN is removed, so at most one remains
                        // after the insert.
                        for (int i = devDataContainer._devList.Count - 1; i >= 0; i--)
                        {
                            DeviceInformation itemdevice = devDataContainer._devList.ElementAt(i) as DeviceInformation;
                            if (!string.IsNullOrEmpty(itemdevice.DevUDN) && itemdevice.DevUDN.Equals(devUdn))
                            {
                                devDataContainer._devList.Remove(itemdevice);
                            }
                        }
                    }
                    //Insert the new Added airget device
                    DeviceInformation device = new DeviceInformation();
                    device.DisplayUIType = BindableBase.eDisplayUIType.Devices_type;
                    device.SourceDevice_Type = MediaLibraryDef.Source_Type.eHG_Media;
                    device.DevName = devname;
                    device.DevUDN = devUdn;
                    if (AirGetConfigure.ConfigureDef.AGOEMType == AirGetConfigure.OEMType.eAirGet)
                    {
                        device.SetImage(Constant._baseUri, "Images/ELREREN/hub_tiles_cloud.png");
                    }
                    else
                    {
                        device.SetImage(Constant._baseUri, "Images/default/hub_tiles_remote_pc_default.png");
                    }
                    // The new or updated device always goes to index 0.
                    devDataContainer._devList.InsertAt(0, device);
                }
                catch (Exception ex)
                {
                    EventLogger.Log("DeviceListMgr class ModifyAGDevice function got an exception = " + ex.Message);
                }
            }
            EventLogger.FunctionLog("DeviceListMgr", "ModifyAGDevice", false);
        }
        /// <summary>
        /// Scans from the end and removes only the first match found, the last entry with that UDN,
        /// returning straight after; a null or empty UDN matches nothing because entries without a
        /// UDN are skipped.
        /// </summary>
        public void DeleteAGDevice(string devUdn)
        {
            EventLogger.FunctionLog("DeviceListMgr", "DeleteAGDevice", true);
            lock (this)
            {
                if (devDataContainer._devList.Count > 0)
                {
                    for (int i = devDataContainer._devList.Count - 1; i >= 0; i--)
                    {
                        DeviceInformation itemdevice = devDataContainer._devList.ElementAt(i) as DeviceInformation;
                        if (!string.IsNullOrEmpty(itemdevice.DevUDN) && itemdevice.DevUDN.Equals(devUdn))
                        {
                            devDataContainer._devList.Remove(itemdevice);
                            return;
                        }
                    }
                }
            }
            EventLogger.FunctionLog("DeviceListMgr", "DeleteAGDevice", false);
        }
    }
}
