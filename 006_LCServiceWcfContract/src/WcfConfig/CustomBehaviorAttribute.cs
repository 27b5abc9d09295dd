/*
 * Supplies an operation behavior with no effect and a set of shared constants, and lazily loads
 * the service configuration from a file next to the assembly. The file is kept identical to a copy
 * embedded in the assembly. On first use, InitConfig compares the MD5 hashes of the disk file and
 * the embedded resource, replaces the disk file if they differ, and opens it as a mapped
 * configuration. Both GetConfig and GetServiceConfig read fields that one InitConfig call fills.
 */
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Channels;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Reflection;
using System.ServiceModel.Configuration;
using System.Configuration;
using System.Text;

namespace LCService.Wcf.Contract.WcfConfig
{
    /// <summary>
    /// All four IOperationBehavior methods are empty, so applying this attribute leaves bindings,
    /// client operations and dispatch operations unchanged.
    /// </summary>
    public class CustomBehaviorAttribute : Attribute, IOperationBehavior
    {
        public void AddBindingParameters(OperationDescription operationDescription, BindingParameterCollection bindingParameters)
        {
            
        }

        public void ApplyClientBehavior(OperationDescription operationDescription, ClientOperation clientOperation)
        {
            
        }

        public void ApplyDispatchBehavior(OperationDescription operationDescription, DispatchOperation dispatchOperation)
        {
            
        }

        public void Validate(OperationDescription operationDescription)
        {
            
        }
    }

    /// <summary>
    /// Holds the header name constants and the lazily loaded configuration shared by the contract.
    /// </summary>
    public class Constants
    {
        internal const string Origin = "Origin";

        internal const string AccessControlAllowOrigin = "Access-Control-Allow-Origin";

        internal const string AccessControlRequestMethod = "Access-Control-Request-Method";

        internal const string AccessControlRequestHeaders = "Access-Control-Request-Headers";

        internal const string AccessControlAllowMethods = "Access-Control-Allow-Methods";

        internal const string AccessControlAllowHeaders = "Access-Control-Allow-Headers";

        internal const string CustomOperationSuffix = "_acao_";

        /// <summary>
        /// Set together with _config by InitConfig; read through GetServiceConfig.
        /// </summary>
        internal static ServiceModelSectionGroup _serviceConfig = null;
 
        internal const bool HelpEnabled = false;

        /// <summary>
        /// Index 0 names the embedded resource and index 1 names the file on disk. The array is
        /// read only when InitConfig runs, so changes after that have no effect.
        /// </summary>
        public static string[] _configPath = new string[] { "Service.config", "Service.Config.UC" };
        
        internal static Configuration _config;

        private static object _configSysncRoot = new object();

        internal static bool _enableRandomFix = false;
        internal static string _randomFix = string.Empty;
        internal static bool _enableGroup = true;

        /// <summary>
        /// Double-checked locking: the lock is taken only while _config is null. The second check
        /// stops two threads from both running InitConfig.
        /// </summary>
        public static Configuration GetConfig()
        {
            if (_config == null)
            {
                lock (_configSysncRoot)
                {
                    if (_config == null)
                    {
                        InitConfig();
                    }
                }
            }

            return _config;
        }

        /// <summary>
        /// Shares the lock with GetConfig. Whichever getter runs first fills both fields.
        /// </summary>
        public static ServiceModelSectionGroup GetServiceConfig()
        {
            if (_serviceConfig == null)
            {
                lock (_configSysncRoot)
                {
                    if (_serviceConfig == null)
                    {
                        InitConfig();
                    }
                }
            }

            return _serviceConfig;
        }

        private static void InitConfig()
        {
            var contractPrefix = typeof(Constants).Namespace;
            // The namespace LCService.Wcf.Contract.WcfConfig loses its last segment, giving the
            // resource name LCService.Wcf.Contract.Service.config.
            var configNamespace = string.Join(".", contractPrefix.Substring(0, contractPrefix.LastIndexOf('.')), _configPath[0]);
            // The disk copy sits in the executing assembly's own directory under the second name
            // in _configPath.
            var configLibPath = Path.Combine(new FileInfo(Assembly.GetExecutingAssembly().Location).DirectoryName, _configPath[1]);

            if (File.Exists(configLibPath))
            {
                string srcMd5 = "";
                using (Stream pstream = Assembly.GetAssembly(typeof(Constants)).GetManifestResourceStream(configNamespace))
                {
                    byte[] pBytes = new byte[pstream.Length];
                    pstream.Read(pBytes, 0, (int)pstream.Length);
                    using (var md5 = MD5.Create())
                    {
                        srcMd5 = GetMd5Hash(md5, pBytes);
                    }
                }

                string dstMd5 = "";
                using (FileStream wstream = File.OpenRead(configLibPath))
                {
                    byte[] pBytes = new byte[wstream.Length];
                    wstream.Read(pBytes, 0, (int)wstream.Length);
                    using (var md5 = MD5.Create())
                    {
                        dstMd5 = GetMd5Hash(md5, pBytes);
                    }
                }

                // The hashes are lowercase hex strings, compared case-insensitively. A disk file
                // that differs from the embedded copy is deleted so the next step rewrites it.
                if (StringComparer.OrdinalIgnoreCase.Compare(srcMd5, dstMd5) != 0)
                {
                    File.Delete(configLibPath);
                }
            }

            // Covers both a first run and a deleted mismatched file. Afterwards the disk file
            // holds the resource bytes unless an I/O step throws.
            if (!File.Exists(configLibPath))
            {
                using (FileStream fs = File.Create(configLibPath))
                using (Stream srm = Assembly.GetAssembly(typeof(Constants)).GetManifestResourceStream(configNamespace))
                {
                    srm.CopyTo(fs);
                }
            }

            // The disk file is opened as a standalone exe configuration file, and its service
            // model section group is cached.
            _config = ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = configLibPath }, ConfigurationUserLevel.None);
            _serviceConfig = ServiceModelSectionGroup.GetSectionGroup(_config);
        }

        /// <summary>
        /// Converts each hash byte to two lowercase hex digits, so a 16-byte MD5 hash becomes a
        /// 32-character string.
        /// </summary>
        private static string GetMd5Hash(MD5 md5Hash, byte[] input)
        {
            byte[] data = md5Hash.ComputeHash(input);

            StringBuilder sBuilder = new StringBuilder();

            for (int i = 0; i < data.Length; i++)
            {
                sBuilder.Append(data[i].ToString("x2"));
            }

            return sBuilder.ToString();
        }
    }
}
