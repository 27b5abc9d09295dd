using System;
using Windows.Security.Cryptography;
using Windows.Security.Cryptography.Core;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Storage.Streams;
using System.Text.RegularExpressions;
using System.IO;



namespace CoreLib
{
    public class HashHelper
    {
        /// <summary>
        /// Every helper here returns null instead of throwing when hashing fails.
        /// </summary>
        public static string getMD5(string text)
        {
            try
            {
                return GetHash(HashAlgorithmNames.Md5, text);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// The digest is Base64, whose '/' is not allowed in file names; stripping the invalid
        /// characters gives a name that can be used directly, though it is shorter and loses some
        /// uniqueness.
        /// </summary>
        public static string getHashFileName(string text)
        {
            try
            {
                string shortmd5 = GetHash(HashAlgorithmNames.Md5, text);
                string rePattern = new String(Path.GetInvalidFileNameChars());
                Regex re = new Regex(string.Format("[{0}]", Regex.Escape(rePattern)));
                string result = re.Replace(shortmd5, "");
                return result;
            }
            catch
            {
                return null;
            }
        }

        public static string getSHA1(string text)
        {
            try
            {
                return GetHash(HashAlgorithmNames.Sha1, text);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Hashes the UTF-8 bytes of the text and returns the digest as Base64; for MD5 the 16-byte
        /// digest becomes 24 characters.
        /// </summary>
        public static string GetHash(string strAlgName, string strMsg)
        {
            // Convert the message string to binary data.
            IBuffer buffUtf8Msg = CryptographicBuffer.ConvertStringToBinary(strMsg, BinaryStringEncoding.Utf8);

            // Create a HashAlgorithmProvider object.
            HashAlgorithmProvider objAlgProv = HashAlgorithmProvider.OpenAlgorithm(strAlgName);

            // Demonstrate how to retrieve the name of the hashing algorithm.
            String strNameUsed = objAlgProv.AlgorithmName;

            // Hash the message.
            IBuffer buffHash = objAlgProv.HashData(buffUtf8Msg);

            // Verify that the hash length equals the length specified for the algorithm.
            if (buffHash.Length != objAlgProv.HashLength)
            {
                // A length different from the algorithm's declared hash length is treated as a
                // failure.
                throw new Exception("There was an error creating the hash");
            }

            // Convert the hash to a string (for display).
            return CryptographicBuffer.EncodeToBase64String(buffHash);
        }

    }

}
