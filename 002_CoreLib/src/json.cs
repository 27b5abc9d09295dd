/*
 * Converts between JSON and data-contract objects with DataContractJsonSerializer, using UTF-8 for
 * every string conversion. parse(string) URL-decodes its input before deserializing and stringify
 * can URL-encode its output, so text from stringify(x, true) reads back through parse.
 * FromJsonTo(string) reads plain JSON without any decoding, and the stream overloads deserialize
 * from the stream's current position and leave it open.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Text;

namespace CoreLib
{
    /// <summary>
    /// 添加扩展方法实现
    /// 1.json字符串转换为对象
    /// T: 对象类类型，obj:类对象
    /// 
    /// </summary>
    public static class JSON
    {
        /// <summary>
        /// 解析json字符串为实体对象
        /// 发送的json
        ///{\"mediaMetadata\":{\"curMediaId\":\"audioitems\",\"title\":\"Song_05_4.mp3\",\"fullScreenUrl\":\"http%3A%2F%2 F192.168.113.12%3A51953%2FPluginIcon%3FiconName%3Dbigicon512\", \"album\":\"Song_05_4.mp3\"}, \"playerInfo\":{\"currentTime\":0,\"status\":0,\"duration\":285.04}}
        /// 用下列方法解析
        /// JSON.parse<WebPlayString>("{\"mediaMetadata\":{\"curMediaId\":\"audioitems\",\"title\":\"Song_05_4.mp3\",\"fullScreenUrl\":\"http%3A%2F%2F192.168.113.12%3A51953%2FPluginIcon%3FiconName%3Dbigicon512\", \"album\":\"Song_05_4.mp3\"}, \"playerInfo\":{\"currentTime\":0,\"status\":0,\"duration\":285.04}}");
        /// </summary>
        /// <param name="jsonString"></param>
        /// <returns></returns>
        public static T parse<T>(string jsonString)
        {
            // UrlDecode also turns '+' into a space and %xx sequences into characters, so plain
            // JSON containing them changes before parsing.
            string jsonD = WebUtility.UrlDecode(jsonString);
            using (MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(jsonD)))
            {
                DataContractJsonSerializer dataContract = new DataContractJsonSerializer(typeof(T));
                T jsonTedT = (T)dataContract.ReadObject(ms);
                return jsonTedT;
            }
        }

        /// <summary>
        /// 将对象序列化为json字符串
        /// </summary>
        /// <param name="jsonObject"></param>
        /// <param name="urlTransfer">转译</param>
        /// <returns></returns>
        public static string stringify(object jsonObject, bool urlTransfer = false)
        {
            string szJson = string.Empty;
            using (MemoryStream ms = new MemoryStream())
            {
                // The runtime type of jsonObject chooses the contract; a null argument throws
                // NullReferenceException here.
                DataContractJsonSerializer dataContract = new DataContractJsonSerializer(jsonObject.GetType());
                dataContract.WriteObject(ms, jsonObject);
                // ms.Length equals the number of bytes written, so the whole output is decoded.
                szJson = Encoding.UTF8.GetString(ms.ToArray(), 0, (int)ms.Length);
            }
            if (urlTransfer)
            {
                szJson = WebUtility.UrlEncode(szJson);
            }
            return szJson;
        }
        /// <summary>
        /// Extension on string; unlike parse(string) the text is deserialized exactly as given.
        /// </summary>
        public static T FromJsonTo<T>(this string jsonString)
        {
            DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(T));
            using (MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(jsonString)))
            {
                return (T)ser.ReadObject(ms);
            }
        }
        /// <summary>
        /// Behaves like parse(Stream); the stream is neither rewound nor disposed, so the caller
        /// keeps ownership.
        /// </summary>
        public static T FromJsonTo<T>(Stream ms)
        {
            DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(T));
            T jsonTedT = (T)ser.ReadObject(ms);
            return jsonTedT;
        }

        public static T parse<T>(Stream ms)
        {
            DataContractJsonSerializer dataContract = new DataContractJsonSerializer(typeof(T));
            T jsonTedT = (T)dataContract.ReadObject(ms);
            return jsonTedT;
        }
    }
}
