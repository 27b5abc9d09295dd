using System;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Configuration;
using System.ServiceModel.Web;

namespace LCService.Wcf.Contract.WcfConfig
{
    /// <summary>
    /// Client twin of CustomServiceHost: the binding and endpoint behaviors come from the named
    /// client endpoint of the embedded configuration, and the address is the appSettings values of
    /// the given keys joined in order (for example "baseAddress" + "jsCallbackAddress").
    /// </summary>
    public class CustomChannelFactory<T> : WebChannelFactory<T> where T : class
    {
        public CustomChannelFactory(string endpointConfigurationName, params string[] addressKeys)
            : this(GetEndpointElement(endpointConfigurationName), addressKeys)
        {
        }

        CustomChannelFactory(ChannelEndpointElement endpointElement, string[] addressKeys)
            : base(CustomServiceHost.CreateBinding(endpointElement),
                   new Uri(string.Concat(addressKeys.Select(key => Constants.GetConfig().AppSettings.Settings[key].Value))))
        {
            if (!string.IsNullOrEmpty(endpointElement.BehaviorConfiguration))
            {
                CustomServiceHost.AddBehaviors(endpointElement.BehaviorConfiguration, Endpoint, Constants.GetServiceConfig());
            }
        }

        static ChannelEndpointElement GetEndpointElement(string endpointConfigurationName)
        {
            var endpointElement = Constants.GetServiceConfig().Client.Endpoints.Cast<ChannelEndpointElement>()
                .FirstOrDefault(e => e.Name == endpointConfigurationName);
            if (endpointElement == null)
            {
                throw new InvalidOperationException($"No client endpoint named {endpointConfigurationName} in {Constants._configPath[0]}.");
            }
            return endpointElement;
        }

        /// <summary>
        /// A channel of the main contract, wrapped in the logging LCWcf_Client.
        /// </summary>
        public T CreateMainChannel()
        {
            return (T)(object)new LCWcf_Client((ILCWcf)CreateChannel());
        }

        /// <summary>
        /// A channel of the callback contract, wrapped in the logging Callback_Client.
        /// </summary>
        public T CreateCallbackChannel()
        {
            return (T)(object)new Callback_Client((ILCWcf_Callback)CreateChannel());
        }
    }
}
