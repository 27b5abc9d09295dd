/*
 * Holds a serializable snapshot of a transfer entry and copies it to and from an
 * UpDownloadProgressInformation. Only members marked as data members take part in data contract
 * serialization.
 */
using System;
using System.Runtime.Serialization;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;
using Windows.Storage;
using Windows.Storage.Streams;

namespace CoreLib
{
    [DataContractAttribute]
    public class MediaInformation
    {
        public MediaInformation()
        {
        }
        public MediaInformation(string sTitle)
        {
        }
        [DataMemberAttribute]
        public string Name { get; set; }

        [DataMemberAttribute]
        public string TaskID { get; set; }

        [DataMemberAttribute]
        public string Path { get; set; }

        [DataMemberAttribute]
        public Uri ThumbMediaUri { get; set; }

        [DataMemberAttribute]
        public ulong Size { get; set; }

        [DataMemberAttribute]
        public string SrcAndDesDescription { get; set; }

        /// <summary>
        /// Copies from the progress entry. An eHG_Media source supplies only the thumbnail URI and
        /// any other source only the path, so the field not chosen keeps its earlier value. TaskID
        /// is not copied.
        /// </summary>
        public void CopyFrom(UpDownloadProgressInformation item)
        {
            Name = item.Name;
            if (item.MediaStorageItem.SourceType == MediaLibraryDef.Source_Type.eHG_Media)
            {
                ThumbMediaUri = item.ThumbMediaUri;
            }
            else
            {
                Path = item.Path;
            }
            Size = item.Size;
            SrcAndDesDescription = item.SrcAndDesDescription;
        }

        /// <summary>
        /// Writes back name, path, size and description; ThumbMediaUri and TaskID are not written.
        /// </summary>
        public void CopyTo(ref UpDownloadProgressInformation item)
        {
            item.Name = Name;
            item.Path = Path;
            item.Size = Size;
            item.SrcAndDesDescription = SrcAndDesDescription;

            item.Path = Path;
        }
    }
}
