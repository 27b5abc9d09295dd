/*
 * A type that implements this interface writes itself to a Stream with WriteTo and sets its state
 * from a Stream with InitializeFrom.
 */
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;

namespace LCService.Wcf.Contract.WcfConfig
{
    public interface ICustomSerializable
    {
        void WriteTo(Stream stream);
        void InitializeFrom(Stream stream);
    }
}
