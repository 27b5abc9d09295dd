/*
 * Keeps one shared table that maps error keys to localized message text, and shows those messages
 * to the user. The private constructor runs once for the static instance and reads every message
 * from the resource library up front. Later lookups use only the dictionary. Two entries are
 * formatted with the product name at that point, and unknown keys resolve to the generic error
 * text stored first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Windows.UI.Popups;
using AppResouceLibrary;
using AirGetConfigure;
namespace CoreLib
{
    public class ErrorHandle
    {
        private static readonly ErrorHandle _theOneandOnly = new ErrorHandle();
        private Dictionary<string, string> errorList = new Dictionary<string, string>();
        private ErrorInfo defalutErrorInfo;

        /// <summary>
        /// Dictionary.Add throws on a repeated key, so each key added here must be distinct, and a
        /// new message needs its own key and resource entry.
        /// </summary>
        private ErrorHandle()
        {            
            //common
            defalutErrorInfo.strkey = "strGenericError";
            defalutErrorInfo.strInfo = ResourceLib.GetString(defalutErrorInfo.strkey);
            errorList.Add(defalutErrorInfo.strkey, defalutErrorInfo.strInfo);

            string key = "NoContent";
            errorList.Add(key, ResourceLib.GetString(key));

            key = "DuringPlaybackError";
            errorList.Add(key, ResourceLib.GetString(key));

            key = "OpenImageError";
            errorList.Add(key, ResourceLib.GetString(key));

            key = "NetworkNotAvailable";
            errorList.Add(key, ResourceLib.GetString(key));

            key = "Nofilessearch";
            errorList.Add(key, ResourceLib.GetString(key));

            key = "RemotePCDisConnect";
            errorList.Add(key, ResourceLib.GetString(key));

            key = "AirGetnotsupportSearch";
            // The resource text's {0} slot is filled here with the product name, so the cached
            // message is already complete.
            string s = string.Format(ResourceLib.GetString(key), ConfigureDef.ProductName);
            errorList.Add(key, s);

            key = "UpdateRemotePCApp";
            s = string.Format(ResourceLib.GetString(key), ConfigureDef.ProductName);
            errorList.Add(key, s);

            key = "FileIsNotAvailable";
            errorList.Add(key, ResourceLib.GetString(key));

            key = "SkydriveSearchMsg";
            errorList.Add(key, ResourceLib.GetString(key));

            key = "NetworkIsNotAvailableAgain";
            errorList.Add(key, ResourceLib.GetString(key));
        }

        public async Task ShowError(string strErrID)
        {
            Utils.ShowMessage(this.Contains(strErrID), "", true);
        }

        /// <summary>
        /// Despite its name, this returns message text: the cached entry when the key exists,
        /// otherwise the generic error text.
        /// </summary>
        public string Contains(string errorNum)
        {
            if (errorList.ContainsKey(errorNum))
                return errorList[errorNum];

            return this.defalutErrorInfo.strInfo;

        }
        public static ErrorHandle TheOnly { get { return _theOneandOnly; } }


        /// <summary>
        /// Reads the resource fresh on each call, bypassing the cache, and puts devName into its
        /// {0} slot.
        /// </summary>
        public static string GetErrorString(string errorCode, string devName)
        {
            return string.Format(ResourceLib.GetString(errorCode), devName);
        }
    }
}
