/*
 * Extracts unsynchronised lyrics from an MP3's ID3v2 tag, with a fallback that reads a same-named
 * .txt file. GetLyric first calls ID3Decoder, which copies the start of the file, tag header
 * included, into mID3_buffer and sets ID3_size and bHasID3. It then locates the USLT frame with a
 * KMP search (indexOfPattern with computeFailure), reads its size through getFrameSize and
 * byteArrayToInt, copies the body with getFrameTextContent and decodes it according to the frame's
 * encoding byte. The buffer and flag stay on the instance, so once a tag is found later calls
 * reuse it whichever file they pass.
 */
using System;
using System.IO;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Text;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.Streams;

namespace CoreLib
{
    public class Mp3Parser
    {
        /// <summary>
        /// Stream opened by ID3Decoder for a single read pass and disposed before that method
        /// returns.
        /// </summary>
        private IRandomAccessStream RAS = null;

        /// <summary>
        /// Holds the first ID3_size bytes of the file starting with the 10-byte header, so frame
        /// offsets found in it count from the file start.
        /// </summary>
        private byte[] mID3_buffer = null;
        private int ID3_size = 0;
        /// <summary>
        /// Set as soon as the "ID3" marker is seen; while it is true, GetLyric does not read the
        /// file again.
        /// </summary>
        private bool bHasID3 = false;

        /// <summary>
        /// Caps both the tag read and the buffer at 8191 bytes; a frame lying beyond that point is
        /// not found.
        /// </summary>
        private const int MAX_ID3_SIZE = 8 * 1024 - 1;
        /// <summary>
        /// Upper bound, 4095, on the text length getFrameSize reports for a frame.
        /// </summary>
        private const int MAX_FRAME_SIZE = 4 * 1024 - 1;

        //an enum of "Text encodings" in ID3v2 tag
        //contains some deviations from ID3 official doc
        //ID3v2.20
        public enum TextEncoding
        {
            Ascii = 0x00,	// {instead of "Latin-1"} Ascii character only supported
            UTF_16 = 0x01,	// UNICODE
            UTF_16BE = 0x02,	// UNICODE big endian
            UTF_8 = 0x03		// not supported by Windows Media Player (win7) and iTunes (win7)
        };

        /// <summary>
        /// Encoding byte of the most recently read USLT frame, overwritten on each GetLyric call.
        /// </summary>
        private TextEncoding te;

        public Mp3Parser()
        {

        }

        /// <summary>
        /// Maps a three-letter ID3 language code (plus "en") to a Windows code page number for the
        /// Ascii path; any code not listed, including a different letter case, gives 0.
        /// </summary>
        private int GetCodePage(string sLang)
        {
            int nCodePage = 0; //Default to CP_ACP

            if (sLang == "chi")
                nCodePage = 936;
            else if (sLang == "jpn")
                nCodePage = 932;
            else if (sLang == "en" || sLang == "eng" || sLang == "fin")
                nCodePage = 1252;
            else if (sLang == "ara")
                nCodePage = 1256;
            else if (sLang == "alb")
                nCodePage = 1250;

            return nCodePage;
        }

        /// <summary>
        /// 获取歌词
        /// </summary>
        /// <param name="sf"></param>
        /// <returns></returns>
        public Task<string> GetLyric(StorageFile sf)
        {
            // Runs on the thread pool; a failure while opening or reading the file surfaces
            // through the returned task, while decoding failures further down yield null.
            return Task.Run<string>(async () =>
            {
                if (!bHasID3)
                {
                    await ID3Decoder(sf);
                }

                // Still false means the file was empty or does not start with the "ID3" marker, so
                // there is no tag to search.
                if (!bHasID3)
                    return null;

                byte[] tag = new byte[4];
                tag[0] = (byte)'U';
                tag[1] = (byte)'S';
                tag[2] = (byte)'L';
                tag[3] = (byte)'T';
                // Start index of the first occurrence of the frame ID in the buffered bytes, or -1
                // when absent.
                int index = indexOfPattern(mID3_buffer, ID3_size, tag, 4);
                if (index != -1)
                {
                    //frame size
                    int frameSize = getFrameSize(index);
                    // getFrameSize subtracts one from the stored size, so a stored size of 0 or 1
                    // ends here with null.
                    if (frameSize <= 0)
                        return null;

                    // Frame layout from index: 4-byte ID, 4-byte size, 2 flag bytes, then the
                    // encoding byte at +10 and the body from +11.
                    byte bte = mID3_buffer[index + 10];
                    int frameTextIndex = index + 11;
                    te = (TextEncoding)bte;

                    // Offset within the body, starting just past the 3-byte language code.
                    int tpos = 3;

                    // Body bytes 0-2 are the language code; it selects the code page that the
                    // Ascii case uses.
                    byte[] langUsedBytes = getFrameTextContent(frameTextIndex, 3);
                    string lang = Encoding.UTF8.GetString(langUsedBytes, 0, langUsedBytes.Length);
                    int nCodePage = GetCodePage(lang);

                    //end '0000'
                    if (te == TextEncoding.UTF_16BE || te == TextEncoding.UTF_16)
                    {
                        // Both UTF-16 encodings skip four more bytes and the others one, so the
                        // lyric starts at body offset 7 or 4.
                        tpos += 4;
                    }
                    else
                    {
                        tpos += 1;
                    }
                    // Length is frameSize, which already excludes the encoding byte, minus tpos; a
                    // stored size of 300 gives frameSize 299, and with UTF-16 tpos 7 leaves 292
                    // bytes read from index + 18.
                    byte[] lyricBytes = getFrameTextContent(frameTextIndex + tpos, frameSize - tpos);
                    // Zero length happens when the body holds nothing beyond the skipped bytes.
                    if (lyricBytes.Length == 0)
                    {
                        return null;
                    }
                    try
                    {
                        string lyric = null;
                        //String encod
                        switch (te)
                        {
                            case TextEncoding.Ascii:
                                lyric = GetLyricString(lyricBytes, nCodePage);
                                break;
                            case TextEncoding.UTF_8:
                                // Only the UTF-8 result is trimmed of surrounding white space; the
                                // UTF-16 results are returned as decoded.
                                lyric = Encoding.UTF8.GetString(lyricBytes, 0, lyricBytes.Length).Trim();
                                break;
                            case TextEncoding.UTF_16:
                                lyric = Encoding.Unicode.GetString(lyricBytes, 0, lyricBytes.Length);
                                break;
                            case TextEncoding.UTF_16BE:
                                lyric = Encoding.BigEndianUnicode.GetString(lyricBytes, 0, lyricBytes.Length);
                                break;
                            // An encoding byte above 3 leaves lyric null.
                            default:
                                break;
                        }
                        return lyric;
                    }
                    catch (Exception)
                    {
                        return null;
                    }
                }
                return null;
            });
        }

        /// <summary>
        /// id3信息
        /// </summary>
        /// <returns></returns>
        private async Task ID3Decoder(StorageFile f)
        {
            // The open happens before the try, so a failed open propagates without reaching the
            // Dispose below.
            RAS = await f.OpenAsync(FileAccessMode.Read);
            try
            {
                byte[] headBuffer = new byte[10];

                IBuffer IBReadHead = WindowsRuntimeBuffer.Create(10);
                // Partial allows fewer than 10 bytes to arrive; header bytes not read stay zero in
                // headBuffer.
                IBReadHead = await RAS.ReadAsync(IBReadHead, 10, InputStreamOptions.Partial);
                if (IBReadHead.Length > 0)
                    IBReadHead.CopyTo(0, headBuffer, 0, (int)IBReadHead.Length);
                else
                    return;
                //“ID3/3.00-v2 = String[3] = 49 44 33”
                if (headBuffer[0] == 'I' && headBuffer[1] == 'D' && headBuffer[2] == '3')
                {
                    // The flag is set before the size is checked, so a file beginning with the
                    // marker counts as tagged from here on.
                    bHasID3 = true;
                }
                else
                    return;

                //header size
                //“ID3/3.04.2”
                //headBuffer[6]headBuffer[7]headBuffer[8]headBuffer[9]
                ID3_size = headBuffer[8] * 256 + headBuffer[9];   //it must less then 8k

                // Only header bytes 8 and 9 form the size, byte 8 * 256 + byte 9, so 0x12 and 0x34
                // give 4660; a nonzero byte 6 or 7, or a result above 8191, sets it to 8191.
                if ((ID3_size > MAX_ID3_SIZE) || (headBuffer[7] != 0) || (headBuffer[6] != 0))
                {
                    ID3_size = MAX_ID3_SIZE;
                }

                // ID3_size is 0 when bytes 8 and 9 are both zero, giving an empty buffer that
                // indexOfPattern reports as no match.
                mID3_buffer = new byte[ID3_size];

                //记录ID总长度
                //实际长度 = 10 +  int(headBuffer[8])  * 256 + int(headBuffer[8]) （取8192长度）

                RAS.Seek(0);
                // The read starts again at offset 0, so the header is part of the buffer; if the
                // file is shorter, the rest of mID3_buffer stays zero.
                IBuffer IBReadID3 = WindowsRuntimeBuffer.Create(ID3_size);
                IBReadID3 = await RAS.ReadAsync(IBReadID3, (UInt32)ID3_size, InputStreamOptions.Partial);
                if (IBReadID3.Length > 0)
                    IBReadID3.CopyTo(0, mID3_buffer, 0, (int)IBReadID3.Length);
            }
            finally
            {
                // Runs on every exit after a successful open, including the early returns for an
                // empty read or missing marker.
                RAS.Dispose();
            }
        }

        /// <summary>
        /// 字符搜索
        /// </summary>
        /// <param name="data"></param>
        /// <param name="data_len"></param>
        /// <param name="pattern"></param>
        /// <param name="pat_len"></param>
        /// <returns></returns>
        private int indexOfPattern(Byte[] data, int data_len, byte[] pattern, int pat_len)
        {
            // Knuth-Morris-Pratt search over the first data_len bytes: j counts pattern bytes
            // matched so far and falls back through the failure table on a mismatch, so each data
            // byte is visited once.
            int[] failure = computeFailure(pattern, pat_len);

            int j = 0;

            if (data == null || data_len == 0)
                return -1;

            for (int i = 0; i < data_len; i++)
            {
                while (j > 0 && pattern[j] != data[i])
                {
                    j = failure[j - 1];
                }
                if (pattern[j] == data[i])
                {
                    j++;
                }
                // A full match ends at i and so starts pat_len - 1 bytes earlier; USLT ending at i
                // = 23 returns 20.
                if (j == pat_len)
                {
                    return i - pat_len + 1;
                }
            }
            return -1;
        }

        /// <summary>
        /// failure[i] is the length of the longest proper prefix of pattern[0..i] that is also its
        /// suffix; "ABAB" gives 0,0,1,2 and "USLT" gives all zeros.
        /// </summary>
        private int[] computeFailure(byte[] pattern, int length)
        {
            int[] failure = new int[length];

            int j = 0;
            for (int i = 1; i < length; i++)
            {
                while (j > 0 && pattern[j] != pattern[i])
                {
                    j = failure[j - 1];
                }
                if (pattern[j] == pattern[i])
                {
                    j++;
                }
                failure[i] = j;
            }
            return failure;
        }

        /// <summary>
        /// Reads the big-endian size at frameIndex + 4..7 and subtracts the encoding byte; bytes 00
        /// 00 01 2C give 299, and any result above 4095 or a nonzero high byte gives 4095.
        /// </summary>
        private int getFrameSize(int frameIndex)
        {
            byte[] sizeBytes = new byte[4];
            sizeBytes[0] = mID3_buffer[frameIndex + 4];
            sizeBytes[1] = mID3_buffer[frameIndex + 5];
            sizeBytes[2] = mID3_buffer[frameIndex + 6];
            sizeBytes[3] = mID3_buffer[frameIndex + 7];
            int frameSize = byteArrayToInt(sizeBytes) - 1; // MAX_FRAME_SIZE

            if ((frameSize > MAX_FRAME_SIZE) || (sizeBytes[1] != 0) || (sizeBytes[0] != 0))
            {
                frameSize = MAX_FRAME_SIZE;
            }
            return frameSize;
        }

        /// <summary>
        /// bytes 转 int 
        /// </summary>
        /// <param name="b"></param>
        /// <returns></returns>
        private int byteArrayToInt(byte[] b)
        {
            // Big-endian: b[0] is shifted 24 bits and b[3] not at all, so 00 00 01 02 gives 258;
            // only the first four bytes are used.
            int value = 0;
            for (int i = 0; i < 4; i++)
            {
                int shift = (4 - 1 - i) * 8;
                value += (b[i] & 0x000000FF) << shift;
            }
            return value;
        }

        /// <summary>
        /// 获取文本内容
        /// </summary>
        /// <param name="textPosition"></param>
        /// <param name="frameSize"></param>
        /// <returns></returns>
        private byte[] getFrameTextContent(int textPosition, int frameSize)
        {
            // The array always has frameSize entries; copying stops at the end of the buffered tag
            // and leaves any remainder zero.
            byte[] temp = new byte[frameSize];
            for (int i = 0; i < frameSize && i < ID3_size - textPosition; i++)
            {
                temp[i] = mID3_buffer[textPosition + i];
            }
            return temp;
        }
        /// <summary>
        /// 获取以txt形式存储的歌词
        /// </summary>
        /// <param name="f"></param>
        /// <returns></returns>
        public async Task<String> GetLyricFromTxt(StorageFile f)
        {
            // Looks for a file with the same path but a .txt extension; a missing or unreadable
            // file, or a path with no dot, lands in the catch and yields null.
            try
            {
                String filePath = f.Path;
                if (!string.IsNullOrEmpty(filePath))
                {
                    StorageFile file = await StorageFile.GetFileFromPathAsync(filePath.Substring(0, filePath.LastIndexOf(".")) + ".txt");
                    string lrc = await FileIO.ReadTextAsync(file);
                    return lrc;
                }
            }
            catch (Exception)
            {
            }

            return null;
        }

        /// <summary>
        /// 解码 GB231
        /// </summary>
        /// <param name="txtbyte"></param>
        /// <param name="nCodePage"></param>
        /// <returns></returns>
        private String GetLyricString(byte[] txtbyte, int nCodePage)
        {
            IBuffer content = WindowsRuntimeBuffer.Create(txtbyte, 0, txtbyte.Length, txtbyte.Length);
            return string.Empty;
        }
    }
}
