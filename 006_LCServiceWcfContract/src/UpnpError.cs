/*
 * A serializable UPnP error that carries the code and message of a DlnaUPnPInvokeException under
 * the wire names error_code and error_description.
 */
using System.Runtime.Serialization;
using Gallaria.DLNAWinRT;

namespace LCService.Wcf.Contract
{
	[DataContract]
	public class UpnpError
	{
		[DataMember(Name = "error_code")]
		public int ErrorCode { get; set; }

		[DataMember(Name = "error_description")]
		public string ErrorDescription { get; set; }

		public UpnpError()
		{ }

		public UpnpError(DlnaUPnPInvokeException duie)
		{
			ErrorCode = duie.UPnPErrorCode;
			ErrorDescription = duie.Message;
		}
	}
}
