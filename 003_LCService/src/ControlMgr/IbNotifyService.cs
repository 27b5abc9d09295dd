using CoreLib;
using LCService.Wcf.Contract;
using LCService.Wcf.Contract.WcfConfig;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace LCService.ControlMgr
{
    /// <summary>
    /// The notifications kept for the message centre in one file per user (CNCT_NOTIFY.bin): a
    /// record count, then each CallbackMessage as URL-encoded JSON in a length-prefixed UTF-8
    /// string. One instance serves each file.
    /// </summary>
    public class IbNotifyService : IIbNotifyService, ICustomSerializable
    {
        private static readonly Dictionary<string, IbNotifyService> _services = new Dictionary<string, IbNotifyService>();

        private readonly string _path;
        private readonly List<CallbackMessage> _notifies = new List<CallbackMessage>();

        private IbNotifyService(string path)
        {
            _path = path;
            Update(false);
        }

        public static IIbNotifyService GetService(string path)
        {
            lock (_services)
            {
                IbNotifyService service;
                if (!_services.TryGetValue(path, out service))
                {
                    service = new IbNotifyService(path);
                    _services.Add(path, service);
                }
                return service;
            }
        }

        /// <summary>
        /// True writes the notifications out to the file; false reads them back from it, so that
        /// entries the message centre removed are dropped here too.
        /// </summary>
        public void Update(bool updateOutput)
        {
            lock (_notifies)
            {
                if (updateOutput)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(_path));
                    using (var fs = File.Create(_path))
                        WriteTo(fs);
                }
                else if (File.Exists(_path))
                {
                    using (var fs = File.OpenRead(_path))
                        InitializeFrom(fs);
                }
                else
                {
                    _notifies.Clear();
                }
            }
        }

        public void AddNotify(CallbackMessage cm)
        {
            lock (_notifies)
            {
                Update(false);
                _notifies.Add(cm);
                Update(true);
            }
        }

        public void ClearUp()
        {
            lock (_notifies)
            {
                _notifies.Clear();
                Update(true);
            }
        }

        public void WriteTo(Stream stream)
        {
            var writer = new BinaryWriter(stream, Encoding.UTF8);
            writer.Write(_notifies.Count);
            foreach (var notify in _notifies)
                writer.Write(JSON.stringify(notify, true));
            writer.Flush();
        }

        public void InitializeFrom(Stream stream)
        {
            var reader = new BinaryReader(stream, Encoding.UTF8);
            _notifies.Clear();
            for (int count = reader.ReadInt32(); count > 0; count--)
                _notifies.Add(JSON.parse<CallbackMessage>(reader.ReadString()));
        }
    }
}
