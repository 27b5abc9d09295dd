/*
 * Holds shared numeric settings as static members: the Android 4.4 API level, two error codes the
 * server side defines, the batch size for fetching large data in parts, and the flags passed to
 * the updates of call log and text message data after a contact changes.
 */
using System;

namespace MelraNix
{
    public class Constant
    {
        // Android OS Version
        public static int AndroidOsVersion4_4 = 19;

        // 一键去重，服务端限定
        public static ulong BACK_ERROR_NOTSUPPORTCELLAR =   0xF0;
        public static ulong BACK_ERROR_NOPERMISSION     = 0x1CC;

        /******************************************************************************************/
        /*** Performance Optimization                                                           ***/
        /******************************************************************************************/

        // 当每次获取数据比较多，需要分批获取时，每批获取的数量
        public static int DataSeperateGettingPerAmount = 100;

        // changeFlag of UpdateLocalCallLogDataAfterContactChange / UpdateLocalSMSDataAfterContactChange
        public const int CONTACT_UPDATE_FLAG_ADD = 1;
        public const int CONTACT_UPDATE_FLAG_DELETE = 2;
        public const int CONTACT_UPDATE_FLAG_EDIT = 3;

        public Constant() { }
    }
}
