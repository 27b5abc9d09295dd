/*
 * Serializable wrapper whose one list of MediaInformation is set to an empty list when built with
 * new.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace CoreLib
{
    [DataContract]
    public class UpLoadBean
    {
        public UpLoadBean()
        {
            UpDownloadList = new List<MediaInformation>();
        }
        [DataMember]
        public List<MediaInformation> UpDownloadList { get; set; }
    }
}
