/*
 * Pairs a MIME type with a DLNA profile name in two public fields set by the constructor.
 */
using System;

namespace Gallaria.DLNAWinRT
{
    class DlnaProfile
    {
        public string mMimeType = null;
        public String mDlnaProfile = null;
        
        
        public DlnaProfile(string mimeType, String profile)
        {
            mMimeType = mimeType;
            mDlnaProfile = profile;
        }
    }
}
