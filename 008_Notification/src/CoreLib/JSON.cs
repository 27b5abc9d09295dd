/*
 * Converts between objects and JSON text with DataContractJsonSerializer, using UTF-8 for every
 * byte conversion. The string overload of parse and stringify can also remove or add URL encoding,
 * so the JSON can travel inside a URL or form value.
 */
namespace CoreLib
{
    using System.IO;
    using System.Net;
    using System.Runtime.Serialization.Json;
    using System.Text;

    public static class JSON
    {
        public static T parse<T>(string jsonString)
        {
            // Decoding runs on every input. Output of stringify with urlTransfer true round-trips,
            // and plain JSON passes through, except that any percent escapes or plus signs in it
            // are decoded as well.
            var urlDecodeString = WebUtility.UrlDecode( jsonString);
            using (var ms = new MemoryStream(Encoding.UTF8.GetBytes(urlDecodeString)))
            {
               return (T)new DataContractJsonSerializer(typeof(T)).ReadObject(ms);
            }
            
        }

        public static string stringify(object jsonObject, bool urlTransfer=false)
        {
            string jsonString = string.Empty;
            using (MemoryStream stream1 = new MemoryStream())
            {
                // Serializes by the runtime type, not the declared one, and a null argument fails
                // here.
                var ser = new DataContractJsonSerializer(jsonObject.GetType());
                ser.WriteObject(stream1, jsonObject);
                jsonString = Encoding.UTF8.GetString(stream1.ToArray(), 0, (int)stream1.Length);
            }

            if(urlTransfer) {
                jsonString=WebUtility.UrlEncode(jsonString); 
			}
			
            return jsonString;
        }        

        /// <summary>
        /// Same as parse but without the URL decoding step.
        /// </summary>
        public static T FromJsonTo<T>(this string jsonString)
        {
            DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(T));
            using (Stream s = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(jsonString)))
            {
               
                return (T)ser.ReadObject(s);
            }
        }

        /// <summary>
        /// Reads from the stream's current position and leaves the stream open, so the caller
        /// disposes it.
        /// </summary>
        public static T FromJsonTo<T>(Stream ms)
        {
            DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(T));
            return (T)ser.ReadObject(ms);
        }


        public static T parse<T>(Stream ms)
        {
            return (T)new DataContractJsonSerializer(typeof(T)).ReadObject(ms);
        }
    }
}
