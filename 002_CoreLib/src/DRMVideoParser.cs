/*
 * Decides whether a storage file is an ASF container carrying a PlayReady-style DRM header by
 * walking the top-level ASF header object and its child objects. IsDRMVideoFile opens the file
 * into the RAS field, resets the _asf_contentInfo context, and then calls _ReadASFObjectInHeader
 * once per child object, which dispatches on each child's GUID to a reader that either parses a
 * few fields or seeks past the body. Every reader and skip helper adds the bytes it consumes to
 * qwReadTotal, so at the end the running total must equal the header object's declared size
 * exactly. Flags recorded along the way decide the outcome: a V2 or a V4 encryption object, but
 * not both, yields true. Because the stream and the context live in instance fields, one instance
 * should run one IsDRMVideoFile call at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.Streams;

namespace CoreLib
{
    internal class DRMVideoParser
    {
        /// <summary>
        /// Per-call parse state. It is a struct, so it is updated in place through this field, and
        /// it is rebuilt with new _ASF_CONTEXT() at the start of every IsDRMVideoFile call, which
        /// zeroes the byte counter and every found flag.
        /// </summary>
        private _ASF_CONTEXT _asf_contentInfo;  // ASF        内容信息.
        /// <summary>
        /// The stream that every read and skip helper works on. It is only set while IsDRMVideoFile
        /// runs and is set back to null in its finally block, so a helper called outside that
        /// window would dereference null.
        /// </summary>
        IRandomAccessStream RAS;
        System.IO.Stream stream;
        System.IO.BinaryReader br;

        // These are the major "container" style ASF objects.  
        // You will likely not find them as separate objects, but you can detect them in an array to determine what kinds of headers are present
        private readonly Guid g_guidASFHeaderObject = new Guid("75B22630-668E-11CF-A6D9-00AA0062CE6C");
        /// <summary>
        /// An object with this ID is validated by _ReadASFHeaderExtensionObject instead of being
        /// skipped.
        /// </summary>
        private readonly Guid g_guidASFHeaderExtensionObject = new Guid("5FBF03B5-A92E-11CF-8EE3-00C00C205365");
        /// <summary>
        /// Of the four encryption IDs on this and the next three lines,
        /// g_guidASFAdvancedContentEncryptionObject is not one of the IDs tested in
        /// _ReadASFObjectInHeader, so an object carrying it falls through to the generic skip.
        /// </summary>
        private readonly Guid g_guidASFContentEncryptionObject = new Guid("2211B3FB-BD23-11D2-B4B7-00A0C955FC6E");
        private readonly Guid g_guidASFExtendedContentEncryptionObject = new Guid("298AE614-2622-4C17-B935-DAE07EE9289C");
        private readonly Guid g_guidASFAdvancedContentEncryptionObject = new Guid("43058533-6981-49E6-9B74-AD12CB86D58C");
        private readonly Guid g_guidASFV4ContentEncryptionObject = new Guid("9a04f079-9840-4286-ab92-e65be0885f95");

        // These are "first-level" ASF objects that are embedded with the rest of the header.
        private readonly Guid g_guidASFFilePropertiesObject = new Guid("8CABDCA1-A947-11CF-8EE4-00C00C205365");
        private readonly Guid g_guidASFStreamPropertiesObject = new Guid("b7dc0791-A9b7-11CF-8EE6-00C00C205365");
        private readonly Guid g_guidASFStreamPropertiesObjectEx = new Guid("14e6a5cb-c672-4332-8399-a96952065b5a");
        private readonly Guid g_guidASFDigitalSignatureObject = new Guid("2211B3FC-BD23-11D2-B4B7-00A0C955FC6E");

        // SystemID for PlayReady V4 content
        private readonly Guid g_guidSystemIDPlayReady = new Guid("f4637010-03c3-42cd-b932-b48adf3a6a54");

        // Reserved value that needs to be the first value in header extension blocks.
        private readonly Guid g_guidASFReserved1 = new Guid("ABD3D211-A9BA-11cf-8EE6-00C00C205365");

        // A few common stream types that you might encounter.  This is not a comprehensive list
        private Guid g_guidASFXStreamTypeAcmAudio = new Guid("f8699e40-5b4d-11cf-a8fd-00805f5c442b");
        /// <summary>
        /// Compared with the stream type read in _ReadASFStreamPropertiesObject; a match takes no
        /// extra step, while the audio type above skips two more bytes.
        /// </summary>
        private Guid g_guidASFXStreamTypeIcmVideo = new Guid("bc19efc0-5b4d-11cf-a8fd-00805f5c442b");

        /// <summary>
        /// Leaves the stream unset; IsDRMVideoFile supplies it for the length of each call.
        /// </summary>
        public DRMVideoParser()
        {
            RAS = null;
        }

        void _PrintGUID(Guid guid)
        {
            CoreLib.Common.EventLogger.Log("Print GUID = " + guid.ToString());
        }

        /// <summary>
        /// Moves past f_qwSkip bytes without reading them and counts them as consumed, which keeps
        /// qwReadTotal in step with the stream position. It returns true unconditionally, so
        /// callers' checks of its result never take the failure branch.
        /// </summary>
        bool _SkipData(ulong f_qwSkip)
        {
            RAS.Seek(RAS.Position + f_qwSkip);
            _asf_contentInfo.qwReadTotal += f_qwSkip;
            return true;
        }

        /// <summary>
        /// Reads exactly cbData bytes and returns the first one. InputStreamOptions.Partial lets
        /// ReadAsync return fewer bytes than asked, so success requires the returned length to
        /// equal cbData; on a short read bSuc stays false and qwReadTotal is not advanced.
        /// </summary>
        private async Task<ReturnVal<byte>> _ReadByteData(uint cbData)
        {
            ReturnVal<byte> retVal = new ReturnVal<byte>();
            retVal.bSuc = false;
            byte[] dest = new byte[cbData];
            var buf = WindowsRuntimeBuffer.Create((int)cbData);
            var r = await RAS.ReadAsync(buf, cbData, InputStreamOptions.Partial);
            if (r.Length == cbData)
            {
                r.CopyTo(0, dest, 0, (int)r.Length);
                _asf_contentInfo.qwReadTotal += r.Length;
                retVal.retVal = dest[0];
                retVal.bSuc = true;
            }
            return retVal;
        }

        /// <summary>
        /// Same pattern as _ReadByteData, decoding the bytes with BitConverter in the machine's
        /// byte order; cbData must be at least 4, and every caller passes 4.
        /// </summary>
        private async Task<ReturnVal<uint>> _ReadInt32Data(uint cbData)
        {
            ReturnVal<uint> retVal = new ReturnVal<uint>();
            retVal.bSuc = false;
            byte[] dest = new byte[cbData];
            var buf = WindowsRuntimeBuffer.Create((int)cbData);
            var r = await RAS.ReadAsync(buf, cbData, InputStreamOptions.Partial);
            if (r.Length == cbData)
            {
                r.CopyTo(0, dest, 0, (int)r.Length);
                _asf_contentInfo.qwReadTotal += r.Length;
                retVal.retVal = BitConverter.ToUInt32(dest, 0);
                retVal.bSuc = true;
            }
            return retVal;
        }

        /// <summary>
        /// Same pattern for a 16-bit value; every caller passes 2.
        /// </summary>
        private async Task<ReturnVal<ushort>> _ReadInt16Data(uint cbData)
        {
            ReturnVal<ushort> retVal = new ReturnVal<ushort>();
            retVal.bSuc = false;
            byte[] dest = new byte[cbData];
            var buf = WindowsRuntimeBuffer.Create((int)cbData);
            var r = await RAS.ReadAsync(buf, cbData, InputStreamOptions.Partial);
            if (r.Length == cbData)
            {
                r.CopyTo(0, dest, 0, (int)r.Length);
                _asf_contentInfo.qwReadTotal += r.Length;
                retVal.retVal = BitConverter.ToUInt16(dest, 0);
                retVal.bSuc = true;
            }
            return retVal;
        }

        /// <summary>
        /// Same pattern for a 64-bit value; it is used for the 8-byte size in each object head.
        /// </summary>
        private async Task<ReturnVal<ulong>> _ReadInt64Data(uint cbData)
        {
            ReturnVal<ulong> retVal = new ReturnVal<ulong>();
            retVal.bSuc = false;
            byte[] dest = new byte[cbData];
            var buf = WindowsRuntimeBuffer.Create((int)cbData);
            var r = await RAS.ReadAsync(buf, cbData, InputStreamOptions.Partial);
            if (r.Length == cbData)
            {
                r.CopyTo(0, dest, 0, (int)r.Length);
                _asf_contentInfo.qwReadTotal += r.Length;
                retVal.retVal = BitConverter.ToUInt64(dest, 0);
                retVal.bSuc = true;
            }
            return retVal;
        }

        /// <summary>
        /// Builds the Guid from the raw bytes; Guid(byte[]) throws unless given exactly 16 bytes,
        /// and every caller passes 16. Any exception would end in IsDRMVideoFile's catch, which
        /// returns false.
        /// </summary>
        private async Task<ReturnVal<Guid>> _ReadGuidData(uint cbData)
        {
            ReturnVal<Guid> retVal = new ReturnVal<Guid>();
            retVal.bSuc = false;
            byte[] dest = new byte[cbData];
            var buf = WindowsRuntimeBuffer.Create((int)cbData);
            var r = await RAS.ReadAsync(buf, cbData, InputStreamOptions.Partial);
            if (r.Length == cbData)
            {
                r.CopyTo(0, dest, 0, (int)r.Length);
                _asf_contentInfo.qwReadTotal += r.Length;
                retVal.retVal = new Guid(dest);
                retVal.bSuc = true;
            }
            return retVal;
        }

        // Reads the ID and size of the current ASF object
        private async Task<bool> _ReadASFObjectBasicInfo()
        {
            // Consumes the 24-byte head every ASF object starts with: a 16-byte GUID and an 8-byte
            // size that counts the head itself. The results go into guidCurObjectID and
            // qwCurObjSize, which the dispatcher and the object readers then consult; this 24 is
            // why other readers subtract 24 from an object's size.
            ReturnVal<Guid> pId = new ReturnVal<Guid>();
            ReturnVal<ulong> pLen = new ReturnVal<ulong>();

            pId = await _ReadGuidData(16);
            if (!pId.bSuc)
            {
                CoreLib.Common.EventLogger.Log("_ReadASFObjectBasicInfo read _asf_contentInfo.guidCurObjectID failed");
                return false;
            }
            _asf_contentInfo.guidCurObjectID = pId.retVal;

            pLen = await _ReadInt64Data(8);
            if (!pLen.bSuc)
            {
                CoreLib.Common.EventLogger.Log("_ReadASFObjectBasicInfo read _asf_contentInfo.qwCurObjSize failed");
                return false;
            }
            _asf_contentInfo.qwCurObjSize = pLen.retVal;
            CoreLib.Common.EventLogger.Log("Guid is =" + _asf_contentInfo.guidCurObjectID.ToString());
            return true;
        }

        // Skips over the content of an ASF object
        private bool _SkipASFObject()
        {
            // Skips the rest of the current object, which is its declared size minus the 24 head
            // bytes already consumed.
            ulong qwSkip = 0;
            ulong qwSkipReadLen = 24;		// The amount of reading already done in _ReadASFObjectBasicInfo

            // Unsigned guard against a size below 24: for a size of 10, 10 - 24 wraps to 2^64 -
            // 14, which is larger than 10, so the object is rejected; for any size of 24 or more
            // the difference is not larger and the check passes.
            if (_asf_contentInfo.qwCurObjSize < _asf_contentInfo.qwCurObjSize - qwSkipReadLen)
            {
                CoreLib.Common.EventLogger.Log("Failed to skip the data of header object");
                return false;
            }

            qwSkip = _asf_contentInfo.qwCurObjSize - qwSkipReadLen;

            return _SkipData(qwSkip);
        }

        // Reads the content of an ASF content encryption object and saves off the enablement data
        private async Task<bool> _ReadASFContentEncryptionObject()
        {
            // The body of a V1 content encryption object is four length-prefixed blocks; each
            // 32-bit length is read and the block it describes is seeked over, so only the lengths
            // are examined.
            uint cbSecretData = 0;
            uint cbProtectionType = 0;
            uint cbKeyID = 0;
            uint cbURL = 0;
            uint cbMinReadAmount = 16;		// 16 bytes from the object's content (so reading 40 total bytes) -- 4 DWORDs to read
            ReturnVal<uint> u32Dataret;

            // Requires room for the 24-byte head plus the four length fields, 40 bytes in all. The
            // block lengths are not compared with the object size here, so any difference shows up
            // only in IsDRMVideoFile's final comparison of totals.
            if (_asf_contentInfo.qwCurObjSize < cbMinReadAmount + 24)
            {
                CoreLib.Common.EventLogger.Log("ASF Header Content Encryption Object size is too small.");
                return false;
            }

            u32Dataret = await _ReadInt32Data(4);
            if (!u32Dataret.bSuc)
            {
                CoreLib.Common.EventLogger.Log("_ReadASFContentEncryptionObject read cbSecretData failed");
                return false;
            }
            cbSecretData = u32Dataret.retVal;
            // Seek does not count bytes, so each skip is added to qwReadTotal by hand right after
            // it.
            RAS.Seek(RAS.Position + cbSecretData);
            _asf_contentInfo.qwReadTotal += cbSecretData;

            u32Dataret = await _ReadInt32Data(4);
            if (!u32Dataret.bSuc)
            {
                CoreLib.Common.EventLogger.Log("_ReadASFContentEncryptionObject read cbProtectionType failed");
                return false;
            }
            cbProtectionType = u32Dataret.retVal;
            RAS.Seek(RAS.Position + cbProtectionType);
            _asf_contentInfo.qwReadTotal += cbProtectionType;

            u32Dataret = await _ReadInt32Data(4);
            if (!u32Dataret.bSuc)
            {
                CoreLib.Common.EventLogger.Log("_ReadASFContentEncryptionObject read cbKID failed");
                return false;
            }
            cbKeyID = u32Dataret.retVal;
            RAS.Seek(RAS.Position + cbKeyID);
            _asf_contentInfo.qwReadTotal += cbKeyID;

            u32Dataret = await _ReadInt32Data(4);
            if (!u32Dataret.bSuc)
            {
                CoreLib.Common.EventLogger.Log("_ReadASFContentEncryptionObject read cbURL failed");
                return false;
            }
            cbURL = u32Dataret.retVal;
            RAS.Seek(RAS.Position + cbURL);
            _asf_contentInfo.qwReadTotal += cbURL;

            // See what kind of object we've found
            // In case of V1 headers, this signals that we've found at least
            // part of the content header data.

            if (_asf_contentInfo.oFoundObjects.fFoundV1 == true)
            {
                // This probably means that multiple V1 headers were embedded,
                // but we will allow it for now.
                CoreLib.Common.EventLogger.Log("WARNING  This file contains multiple V1 headers.");
            }

            // Set even when a warning was logged; repeated V1 objects are tolerated.
            _asf_contentInfo.oFoundObjects.fFoundV1 = true;

            // Check whether the header is valid
            if (_asf_contentInfo.oFoundObjects.fFoundFileProperties == true
                || _asf_contentInfo.oFoundObjects.fFoundDigitalSignature == true)
            {
                CoreLib.Common.EventLogger.Log("WARNING  The V1 header is outside of the signed portion of the header.");

            }
            return true;
        }

        // Reads the content of an ASF extended content encryption object and saves off the enablement data
        private async Task<bool> _ReadASFExtendedContentEncryptionObject()
        {
            // A V2 extended content encryption object holds a 32-bit length and then that many
            // bytes, of which the first two are read and discarded and the rest are skipped.
            ReturnVal<uint> u32Dataret = await _ReadInt32Data(4);
            ReturnVal<ushort> u16Dataret;
            if (!u32Dataret.bSuc)
            {
                CoreLib.Common.EventLogger.Log("_ReadASFExtendedContentEncryptionObject _asf_contentInfo.cbDRMHeader failed");
                return false;
            }
            _asf_contentInfo.cbDRMHeader = u32Dataret.retVal;

            // A length of 2 or less leaves nothing after the two leading bytes, so the object is
            // rejected; because the dispatcher returns this result, the whole file check fails.
            if (_asf_contentInfo.cbDRMHeader <= 2)
            {
                return false;
            }

            u16Dataret = await _ReadInt16Data(2);
            if (!u16Dataret.bSuc)
            {
                CoreLib.Common.EventLogger.Log("_ReadASFExtendedContentEncryptionObject read wTemp failed");
                return false;
            }

            // cbDRMHeader becomes the remaining byte count. A stored length of 100 reads 2 bytes
            // and skips 98, so 104 bytes are consumed including the length field, and the field
            // keeps the reduced value of 98 afterwards.
            _asf_contentInfo.cbDRMHeader -= 2;
            RAS.Seek(RAS.Position + _asf_contentInfo.cbDRMHeader);
            _asf_contentInfo.qwReadTotal += _asf_contentInfo.cbDRMHeader;

            // See what kind of object we've found
            if (_asf_contentInfo.oFoundObjects.fFoundV2 == true)
            {
                // This probably means that multiple V2 headers were embedded,
                // but we will allow it for now.
                CoreLib.Common.EventLogger.Log("WARNING  This file contains multiple V2 headers.");
            }

            // Marks V2 as found; IsDRMVideoFile later rejects a file that has V2 together with V4.
            _asf_contentInfo.oFoundObjects.fFoundV2 = true;

            // Check whether the header is valid
            if (_asf_contentInfo.oFoundObjects.fFoundFileProperties == false
                || _asf_contentInfo.oFoundObjects.fFoundDigitalSignature == true)
            {       
                // It is really a problem when the header is embedded
                // outside the signed portion because it can be changed
                // without breaking the signature.  Content readers should never
                // trust headers that are unsigned.

                CoreLib.Common.EventLogger.Log("WARNING  The V2 header is outside of the signed portion of the header.");
            }
            return true;
        }

        // Reads the content of a PlayReady V4 Header object.
        private async Task<bool> _ReadASFV4ContentEncryptionObject()
        {
            // A V4 object holds a 16-byte system ID that must equal the PlayReady ID, a 32-bit
            // version that must be 1, and a 32-bit length for the header data, which is then
            // skipped.
            Guid guidSystemID = Guid.Empty;
            uint cbDataSize = 0;

            ReturnVal<Guid> u32guiddata = await _ReadGuidData(16);
            if (!u32guiddata.bSuc)
            {
                CoreLib.Common.EventLogger.Log("_ReadASFV4ContentEncryptionObject guidSystemID failed");
                return false;
            }
            guidSystemID = u32guiddata.retVal;

            if (!guidSystemID.Equals(g_guidSystemIDPlayReady))
            {
                // Wrong DRM system.
                CoreLib.Common.EventLogger.Log("V4 content encryption object does not contain PlayReady system ID.");
                return false;
            }

            ReturnVal<uint> u32retdata = await _ReadInt32Data(4);
            if (!u32retdata.bSuc)
            {
                CoreLib.Common.EventLogger.Log("_ReadASFV4ContentEncryptionObject dwSystemVersion failed");
                return false;
            }
            if (u32retdata.retVal != 1)
            {
                CoreLib.Common.EventLogger.Log("\t\tUnknown PlayReady system version number.\n");
                return false;
            }

            u32retdata = await _ReadInt32Data(4);
            if (!u32retdata.bSuc)
            {
                CoreLib.Common.EventLogger.Log("_ReadASFV4ContentEncryptionObject cbDataSize failed");
                return false;
            }
            cbDataSize = u32retdata.retVal;
            _asf_contentInfo.ibDRMHeaderOffsetInFile = (uint)(_asf_contentInfo.qwReadTotal >> 32);

            // Skip over DRM content header
            RAS.Seek(RAS.Position + cbDataSize);
            // cbDRMHeader records the full data length here, unlike the V2 path, which stores the
            // length minus 2.
            _asf_contentInfo.qwReadTotal += cbDataSize;
            _asf_contentInfo.cbDRMHeader = cbDataSize;

            // Only set after every check has passed; a wrong system ID or version returns false
            // and fails the whole check.
            _asf_contentInfo.oFoundObjects.fFoundV4 = true;
            return true;
        }


        private async Task<bool> _ReadASFHeaderExtensionObject()
        {
            // Validates a header extension object by its fixed layout. After the 24-byte head come
            // a reserved GUID, a 16-bit reserved value of 6 and a 32-bit data size, 46 bytes in
            // all, and the data size must equal the object size minus those 46.
            ulong qwEstObjSize = 0;
            Guid guidHdrExtRes1 = Guid.Empty;
            uint cbDataSize = 0;
            ulong qwEstDataSize = 0;
            ulong qwMinObjSize = 46;

            // Verify the data size
            qwEstObjSize = _asf_contentInfo.qwCurObjSize;
            // Same unsigned wrap guard as in _SkipASFObject: any size under 46 wraps the
            // subtraction and is rejected.
            if (qwEstObjSize < qwEstObjSize - qwMinObjSize)
            {
                return false;
            }
            // For an object size of 1046 the expected data size is 1000; a stored data size of
            // anything else fails the comparison below.
            qwEstDataSize = qwEstObjSize - qwMinObjSize;

           ReturnVal<ushort> u16retdata;
            ReturnVal<uint> u32retdata;
            ReturnVal<Guid> u32guiddata = await _ReadGuidData(16);
            if (!u32guiddata.bSuc)
            {
                CoreLib.Common.EventLogger.Log("_ReadASFHeaderExtensionObject guidHdrExtRes1 failed");
                return false;
            }
            guidHdrExtRes1 = u32guiddata.retVal;
            if (!guidHdrExtRes1.Equals(g_guidASFReserved1))
            {
                CoreLib.Common.EventLogger.Log("\t\tFirst reserved field of the ASF header extension object does not match ASF spec requirements.\n");
                return false;
            }

            u16retdata = await _ReadInt16Data(2);
            if (!u16retdata.bSuc)
            {
                CoreLib.Common.EventLogger.Log("_ReadASFHeaderExtensionObject wHdrExtRes2 failed");
                return false;
            }
            if (u16retdata.retVal != 6)
            {
                CoreLib.Common.EventLogger.Log("\t\tSecond reserved field of the ASF header extension object does not match ASF spec requirements.\n");
                return false;
            }

            u32retdata = await _ReadInt32Data(4);
            if (!u32retdata.bSuc)
            {
                CoreLib.Common.EventLogger.Log("_ReadASFHeaderExtensionObject cbDataSize failed");
                return false;
            }
            cbDataSize = u32retdata.retVal;

            if (qwEstDataSize != cbDataSize)
            {
                // If the size doesn't match, then we're not just looking at the wrong object.  
                // It would be too risky at this point to keep trying to read data, so we should error and quit.

                CoreLib.Common.EventLogger.Log("\t\tASF Header extension data size and object size are incompatable.\n");

                return false;
            }

            // See what kind of object we've found

            if (_asf_contentInfo.oFoundObjects.fFoundHdrExt == true)
            {
                // This probably means that multiple Header Extension objects were embedded,
                // but we will allow it for now.
                CoreLib.Common.EventLogger.Log("\t\tWARNING  This file contains multiple header extension objects.\n");
            }
            // Set after the size checks pass, so a malformed extension object never marks itself
            // as found.
            _asf_contentInfo.oFoundObjects.fFoundHdrExt = true;

            // Check whether the Extension header object is actually embedded in a signed context
            if (_asf_contentInfo.oFoundObjects.fFoundFileProperties == false
                || _asf_contentInfo.oFoundObjects.fFoundDigitalSignature == true)
            {
                // It is really a problem when the header extension object is embedded
                // outside the signed part of the file because it  can be changed
                // without breaking the signature.  Content readers should never
                // trust headers that are unsigned.
                CoreLib.Common.EventLogger.Log("\t\tWARNING  The header extension object is unsigned.\n");
            }

            // skip over the extension data
            RAS.Seek(RAS.Position + cbDataSize);
            // Seeks past the extension data in one step, so the objects nested inside it are not
            // examined.
            _asf_contentInfo.qwReadTotal += cbDataSize;

            return true;
        }

        private async Task<bool> _ReadASFFilePropertiesObject()
        {
            // Reads the file properties object only to require a fixed packet size; the other
            // fields are skipped.
            uint cbMinPacketSize = 0;
            uint cbMaxPacketSize = 0;
            uint cbMinReadAmount = 104;
            ReturnVal<uint> u32Data;

            // 104 is the 24-byte head plus the 80 body bytes this method consumes: 68 skipped, the
            // two 4-byte packet sizes, and 4 more skipped.
            if (_asf_contentInfo.qwCurObjSize < cbMinReadAmount)
            {
                CoreLib.Common.EventLogger.Log("\t\tASF File Properties Object is too small (read as %ld, but min size is %ld).\n" + (_asf_contentInfo.qwCurObjSize >> 32) + cbMinReadAmount);
                return false;
            }

            RAS.Seek(RAS.Position + 16);    //  File ID (Guid)
            _asf_contentInfo.qwReadTotal += 16;

            RAS.Seek(RAS.Position + 8);     //  File Size (long)
            _asf_contentInfo.qwReadTotal += 8;

            RAS.Seek(RAS.Position + 8);     //  File Creation (long)
            _asf_contentInfo.qwReadTotal += 8;

            RAS.Seek(RAS.Position + 8);     //  Packet Count (long)
            _asf_contentInfo.qwReadTotal += 8;

            RAS.Seek(RAS.Position + 8);     //  Play Duration (long)
            _asf_contentInfo.qwReadTotal += 8;

            RAS.Seek(RAS.Position + 8);     //  Send Duration (long)
            _asf_contentInfo.qwReadTotal += 8;

            RAS.Seek(RAS.Position + 8);     //  Preroll (long)
            _asf_contentInfo.qwReadTotal += 8;

            RAS.Seek(RAS.Position + 4);     //  Flags (DWORD)
            _asf_contentInfo.qwReadTotal += 4;

            // The minimum and maximum packet sizes are the only fields actually read.
            u32Data = await _ReadInt32Data(4);
            if (!u32Data.bSuc)
            {
                CoreLib.Common.EventLogger.Log("_ReadASFFilePropertiesObject cbMinPacketSz failed");
                return false;
            }
            cbMinPacketSize = u32Data.retVal;

            u32Data = await _ReadInt32Data(4);
            if (!u32Data.bSuc)
            {
                CoreLib.Common.EventLogger.Log("_ReadASFFilePropertiesObject cbMaxPacketSz failed");
                return false;
            }
            cbMaxPacketSize = u32Data.retVal;

            RAS.Seek(RAS.Position + 4); // (DWORD) Max Send Rate
            _asf_contentInfo.qwReadTotal += 4;


            // The two sizes must be equal: 3200 and 3200 pass, while 3200 and 8000 make this
            // return false, which fails the whole check.
            if (cbMaxPacketSize != cbMinPacketSize)
            {
                CoreLib.Common.EventLogger.Log("\t\tVariable packet sizes are not supported.  This file has packet size range of %d-%d.\n" + cbMinPacketSize + cbMaxPacketSize);
                return false;
            }
            return true;
        }

        private async Task<bool> _ReadASFStreamPropertiesObject()
        {
            // Reads the stream type GUID and skips fixed fields, then skips whatever remains of
            // the object so the stream lands at the next object head.
            Guid guidStreamType = Guid.Empty;

            ulong qwReadBeginning = 0;
            ulong qwSkip = 0;
            ulong qwMinReadAmount = 86;
            ulong qwAsfStrPropSkipSize = 24;
            ulong qwAsfObjMinSize = 24;
            ReturnVal<Guid> Guidretdata;

            // The 86-byte minimum also keeps the final skip from wrapping, because at most 60 body
            // bytes plus the 24-byte head are accounted for before it.
            if (_asf_contentInfo.qwCurObjSize < qwMinReadAmount)
            {
                CoreLib.Common.EventLogger.Log("\t\tASF Stream Properties Object is too small (read as %ld, but min size is %ld).\n" + (_asf_contentInfo.qwCurObjSize >> 32) + (qwMinReadAmount >> 32));
                return false;
            }

            // Record where we started reading, for validation at the end
            qwReadBeginning = _asf_contentInfo.qwReadTotal;

            // qwReadBeginning was taken just before this read, after the 24-byte head, so it marks
            // the start of the body.
            Guidretdata = await _ReadGuidData(16);
            if (!Guidretdata.bSuc)
            {
                CoreLib.Common.EventLogger.Log("_ReadASFStreamPropertiesObject guidStreamType failed");
                return false;
            }
            guidStreamType = Guidretdata.retVal;

            // These five skips cover 42 bytes after the 16-byte stream type, so 58 body bytes are
            // consumed before the type-specific branch.
            if (!_SkipData(qwAsfStrPropSkipSize))
            {
                return false;
            }

            if (!_SkipData(4))
            {
                return false;
            }

            if (!_SkipData(8))
            {
                return false;
            }

            if (!_SkipData(2))
            {
                return false;
            }

            if (!_SkipData(4))
            {
                return false;
            }

            // At this point, the streams are usually different
            // this code is dependent on what type of file you
            // are reading, and what sorts of objects you are looking for

            if (guidStreamType.Equals(g_guidASFXStreamTypeAcmAudio))
            {
                // Skip the wFormatTag inside WAVEFORMATEX
                if (!_SkipData(2))
                {
                    return false;
                }
            }
            else if (guidStreamType.Equals(g_guidASFXStreamTypeIcmVideo))
            {
                // Some other stream type... but we currently do not care to read it.
            }
            else
            {
                CoreLib.Common.EventLogger.Log("\t\tThis ASF stream has an unknown stream type.\n");

            }

            // Figure out how far off we are
            qwSkip = _asf_contentInfo.qwReadTotal - qwReadBeginning;
            // qwSkip first holds the body bytes consumed since qwReadBeginning; the remainder is
            // the object size minus those bytes minus the head. A 114-byte audio stream object
            // consumes 16 + 42 + 2 = 60 body bytes, so 114 - 60 - 24 = 30 bytes are skipped, while
            // a video one skips 32.
            qwSkip = _asf_contentInfo.qwCurObjSize - qwSkip;
            qwSkip -= qwAsfObjMinSize;

            if (!_SkipData(qwSkip))
            {
                return false;
            }

            return true;
        }

        // Determines which header we just found, and reads the content 
        // of the object if necessary
        private async Task<bool> _ReadASFObjectInHeader()
        {
            // Reads the next child's 24-byte head, then dispatches on its GUID. Every branch must
            // leave the stream at the start of the next child, or the following heads are read
            // from the wrong place.
            await _ReadASFObjectBasicInfo();

            if (_asf_contentInfo.guidCurObjectID.Equals(g_guidASFContentEncryptionObject))
            {
                CoreLib.Common.EventLogger.Log("\tFound Content Encryption Object!  This contains the V1 header.\n");
                return await _ReadASFContentEncryptionObject();
            }
            else if (_asf_contentInfo.guidCurObjectID.Equals(g_guidASFExtendedContentEncryptionObject))
            {
                CoreLib.Common.EventLogger.Log("\tFound Extended Content Encryption Object!  This contains the V2 header.\n");
                return await _ReadASFExtendedContentEncryptionObject();
            }
            else if (_asf_contentInfo.guidCurObjectID.Equals(g_guidASFV4ContentEncryptionObject))
            {
                CoreLib.Common.EventLogger.Log("\tFound V4 Content Encryption Object!  This contains the V4 header.\n");
                return await _ReadASFV4ContentEncryptionObject();
            }
            else if (_asf_contentInfo.guidCurObjectID.Equals(g_guidASFHeaderExtensionObject))
            {
                CoreLib.Common.EventLogger.Log("\tFound Header Extension Object!\n");
                return await _ReadASFHeaderExtensionObject();
            }
            else if (_asf_contentInfo.guidCurObjectID.Equals(g_guidASFFilePropertiesObject))
            {
                CoreLib.Common.EventLogger.Log("\tFound File Properties Object. (Start of signed part of header).\n");

                // The flag is set before the body is read, so the encryption and extension readers
                // can tell whether they come after the start of the signed region.
                _asf_contentInfo.oFoundObjects.fFoundFileProperties = true;
                return await _ReadASFFilePropertiesObject();
            }
            else if (_asf_contentInfo.guidCurObjectID.Equals(g_guidASFDigitalSignatureObject))
            {
                CoreLib.Common.EventLogger.Log("\tFound Digital Signature Object. (End of signed part of header).\n");

                // Objects seen after this flag is set are reported by those readers as outside the
                // signed part.
                _asf_contentInfo.oFoundObjects.fFoundDigitalSignature = true;
                return _SkipASFObject();
            }
            else if (_asf_contentInfo.guidCurObjectID.Equals(g_guidASFStreamPropertiesObject))
            {
                CoreLib.Common.EventLogger.Log( "\tFound Stream Properties Object.\n");
                return await _ReadASFStreamPropertiesObject();
            }
            else if (_asf_contentInfo.guidCurObjectID.Equals(g_guidASFStreamPropertiesObjectEx))
            {
                CoreLib.Common.EventLogger.Log( "\tFound Extended Stream Properties Object. Skipping for now.\n");
                return _SkipASFObject();
            }

            // Any other header objects are not needed here and are skipped.

            CoreLib.Common.EventLogger.Log("\tSkipping for now.\n");
            return _SkipASFObject();
        }

        /// <summary>
        /// Returns true only when the file parses as an ASF header whose consumed byte count
        /// matches its size and which contains a V2 or a V4 encryption object but not both; every
        /// other outcome, including any exception, returns false.
        /// </summary>
        public async Task<bool> IsDRMVideoFile(Windows.Storage.StorageFile f)
        {
            uint cObjectsInHeader;
            uint ui;
            ulong qwHeaderSize = 0;
            ulong qwMinHeaderSize = 30;

            try
            {
                // The local shadows the field; assigning it to this.RAS is what makes the stream
                // visible to the helper methods.
                IRandomAccessStream RAS = await f.OpenAsync(FileAccessMode.Read);
                this.RAS = RAS;
                // A fresh context zeroes qwReadTotal, so the count starts at the first byte of the
                // file and matches the header object's size.
                _asf_contentInfo = new _ASF_CONTEXT();

                CoreLib.Common.EventLogger.Log("Reading ASF Header...\n");

                await _ReadASFObjectBasicInfo();

                if (!_asf_contentInfo.guidCurObjectID.Equals(g_guidASFHeaderObject))
                {
                    // Validate we are in an ASF file/stream
                    CoreLib.Common.EventLogger.Log("\tCould not find the ASF header object ID.  This is not a valid ASF file.\n\n");
                    return false;
                }

                CoreLib.Common.EventLogger.Log("\tFound Top-Level ASF Header Object!\n");

                // 30 is the smallest header: its 24-byte head plus the 4-byte object count and the
                // two reserved bytes read next. That is exactly what is consumed before the
                // children, so a header of 30 bytes with no children would match qwReadTotal at
                // the end.
                qwHeaderSize = _asf_contentInfo.qwCurObjSize;
                if (qwHeaderSize < qwMinHeaderSize)
                {
                    CoreLib.Common.EventLogger.Log("\tASF Header Object size is too small.\n\n");
                    return false;
                }

                ReturnVal<uint> u32retdata;
                u32retdata = await _ReadInt32Data(4);
                if (!u32retdata.bSuc)
                {
                    CoreLib.Common.EventLogger.Log("IsDRMVideoFile coHeaderObjects failed");
                    return false;
                }
                cObjectsInHeader = u32retdata.retVal;

                ReturnVal<byte> u8retdata;
                // The first reserved byte is read only to consume it; only the second is checked.
                u8retdata = await _ReadByteData(1);
                if (!u8retdata.bSuc)
                {
                    CoreLib.Common.EventLogger.Log("IsDRMVideoFile bHeaderRes1 failed");
                    return false;
                }

                u8retdata = await _ReadByteData(1);
                if (!u8retdata.bSuc)
                {
                    CoreLib.Common.EventLogger.Log("IsDRMVideoFile bHeaderRes2 failed");
                    return false;
                }
                if (u8retdata.retVal != 2)
                {
                    CoreLib.Common.EventLogger.Log("\tSecond reserved byte of the ASF header object does not match ASF spec requirements.\n\n");
                    return false;
                }

                // If we made it this far, we can attempt to read the headers
                for (ui = 0; ui < cObjectsInHeader; ui++)
                {
                    // Any child reader returning false stops the scan at once. Objects are read
                    // strictly in file order, which the signed-region warnings depend on.
                    if (!await _ReadASFObjectInHeader())
                    {
                        return false;
                    }
                }

                // To validate the DRM header object info, we need to make sure that the header size bytes
                // we read is precisely the amount needed by the DRM headers.
                if (qwHeaderSize != _asf_contentInfo.qwReadTotal)
                {
                    // A difference means the bytes consumed by the child objects did not add up to
                    // the header size declared in the top-level head.
                    CoreLib.Common.EventLogger.Log("\n\tUnexpected end of ASF Header Object:\n");

                    CoreLib.Common.EventLogger.Log("\t\tExpected Size: 0X%08X%08X\n" + (qwHeaderSize >> 32) + (qwHeaderSize & 0xffffffff));
                    CoreLib.Common.EventLogger.Log("\t\tActual Size:   0X%08X%08X\n" + (_asf_contentInfo.qwReadTotal >> 32) + (_asf_contentInfo.qwReadTotal & 0xffffffff));

                    return false;
                }

                // Decides the result from the found flags: V2 with V4 is rejected, either one
                // alone passes, and neither fails.
                if (_asf_contentInfo.oFoundObjects.fFoundV4 && _asf_contentInfo.oFoundObjects.fFoundV2)
                {
                    CoreLib.Common.EventLogger.Log("\n\tFound V2 and V4 headers.  \n\tThis is not a valid file, since V4 and V2 headers are mutually exclusive header objects.\n\n");
                    return false;
                }
                else if (_asf_contentInfo.oFoundObjects.fFoundV2)
                {
                    CoreLib.Common.EventLogger.Log("\n\tFound V2 header.  \n\tThis should be valid PlayReady/WMDRMPD content using cocktail encryption.\n\n");
                }
                else if (_asf_contentInfo.oFoundObjects.fFoundV4)
                {
                    CoreLib.Common.EventLogger.Log("\n\tFound V4 header.  \n\tThis should be valid PlayReady content using AES encryption.\n\n");
                }
                else
                {
                    CoreLib.Common.EventLogger.Log("\n\tFound neither V2 nor V4 headers.  \n\tThis is not a valid protected file for PlayReady.\n\n");
                    return false;
                }

                // A missing V1 only produces a warning; the result already depends on V2 or V4
                // alone.
                if (_asf_contentInfo.oFoundObjects.fFoundV1 == false)
                {
                    CoreLib.Common.EventLogger.Log("\n\tWarning: \n\tCould not find V1 header...\n\n");
                }

                return true;
            }
            catch (Exception)
            {
                // Any exception, including a failed open, turns into false.
                return false;
            }
            finally
            {
                // Runs on every exit path, including the early returns, disposing the stream and
                // clearing the field so no helper can reach a closed stream.
                if (this.RAS != null)
                {
                    this.RAS.Dispose();
                    this.RAS = null;
                }
            }
        }

        public enum ReadType
        {
            bool_Read,
            byte_Read,
            bytes_Read,
            char_Read,
            chars_Read,
            decimal_Read,
            double_Read,
            short_Read,
            int_Read,
            long_Read,
            sbyte_Read,
            float_Read,
            string_Read,
            ushort_Read,
            uint_Read,
            ulong_Read,
        }

        /// <summary>
        /// Pairs a read value with a success flag; when bSuc is false, retVal holds the type's
        /// default value.
        /// </summary>
        private struct ReturnVal<T>
        {
            public T retVal;
            public bool bSuc;
        }

        /// <summary>
        /// Records which object kinds have been seen so far. fFoundFileProperties and
        /// fFoundDigitalSignature act as position markers, so the warnings for a DRM or extension
        /// object depend on whether it appeared before, inside or after the span they bound.
        /// </summary>
        private struct DRM_ASFHEADERFLAGS
        {
            public bool fFoundV1;
            public bool fFoundV2;
            public bool fFoundV4;
            public bool fFoundHdrExt;
            public bool fFoundFileProperties;
            public bool fFoundDigitalSignature;
        }

        private struct _ASF_CONTEXT
        {
            /// <summary>
            /// Bytes consumed from the start of the file; every read and skip adds to it, and
            /// IsDRMVideoFile compares it with the header object's size.
            /// </summary>
            public ulong qwReadTotal;
            /// <summary>
            /// Length of the V2 or V4 DRM header data, stored differently by the two readers as
            /// noted there.
            /// </summary>
            public uint cbDRMHeader;
            public uint ibDRMHeaderOffsetInFile;
            public DRM_ASFHEADERFLAGS oFoundObjects;
            /// <summary>
            /// Filled by _ReadASFObjectBasicInfo and overwritten by each new object head, so it and
            /// qwCurObjSize describe only the object currently being read.
            /// </summary>
            public Guid guidCurObjectID;
            public ulong qwCurObjSize;
        }
    }
}
