/*
 * Hosts a WCF web HTTP service whose endpoint is built from the application's service
 * configuration rather than added in code. Each constructor resolves the contract type. The string
 * overload also reads the listen address from appSettings keys and can swap its port for one
 * picked once and shared through Constants. When the host opens, OnOpening fills the description
 * from the matching config service entry and makes sure exactly one endpoint exists. Without
 * sessions, it switches the service to per-call instancing. For non-GET operations marked with
 * CustomBehaviorAttribute it adds one OPTIONS operation per URI template, and
 * CustomEndpointBehavior hands the marked operations to a CustomMessageInspector when dispatch is
 * built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Web;

namespace LCService.Wcf.Contract.WcfConfig
{
    public class CustomServiceHost : WebServiceHost
    {
        /// <summary>
        /// Resolved by GetContractType in both constructors; an exception there makes construction
        /// fail.
        /// </summary>
        Type contractType;
        /// <summary>
        /// Set only by the string-address constructor; the Uri overload leaves it null.
        /// </summary>
        Type serviceType;
        /// <summary>
        /// When false, OnOpening turns sessions off and makes the service per-call with multiple
        /// concurrency.
        /// </summary>
        bool allowSession;

        //用于配置文件的创建
        /// <summary>
        /// 配置节点名
        /// </summary>
        private ServiceModelSectionGroup _serviceConfig;
        /// <summary>
        /// 服务名
        /// </summary>
        private String _serviceName;
        /// <summary>
        /// 服务地址
        /// </summary>
        private EndpointAddress _endpointAddress;

        //构造方法
        public CustomServiceHost(Type serviceType, bool allowSession, params Uri[] baseAddresses)
            : base(serviceType, baseAddresses)
        {
            // This overload sets neither _serviceConfig nor _endpointAddress. CreateDescription
            // then returns at once, and unless an endpoint was added in code, OnOpening adds a
            // default WebHttpBinding endpoint at the base address.
            this.allowSession = allowSession;
            contractType = GetContractType(serviceType);
        }

        //获取本地未被占用的端口
        public static int GetRandomUnusedPort()
        {
            // Port 0 lets the operating system pick a free port; the listener is stopped right
            // after its number is read, so only the number is returned.
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Any, 0);
            listener.Start();
            var port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public CustomServiceHost(Type serviceType, bool allowSession, params string[] baseAddresses)
            : base(serviceType, baseAddresses.Length == 1 ?
                                new Uri(Constants.GetConfig().AppSettings.Settings[baseAddresses[0]].Value) :
                                new Uri($"{Constants.GetConfig().AppSettings.Settings[baseAddresses[0]].Value}{Constants.GetConfig().AppSettings.Settings[baseAddresses[1]].Value}")
                  )
        {
            this.allowSession = allowSession;
            this.serviceType = serviceType;
            contractType = GetContractType(serviceType);
            //构造时获取当前程序配置
            _serviceConfig = Constants.GetServiceConfig();
            //获取当前需要启动的服务名
            _serviceName = serviceType.FullName;
            //在构造方法中获取当前服务需要监听的地址
            var uri = baseAddresses.Length == 1 ?
                        new Uri(Constants.GetConfig().AppSettings.Settings[baseAddresses[0]].Value) :
                        new Uri($"{Constants.GetConfig().AppSettings.Settings[baseAddresses[0]].Value}{Constants.GetConfig().AppSettings.Settings[baseAddresses[1]].Value}");
            // The first host built with _enableRandomFix on picks a free port the same way as
            // GetRandomUnusedPort and stores it in the static Constants._randomFix. Later hosts
            // find it set and reuse it, so all such hosts get the same port.
            if (Constants._enableRandomFix && Constants._randomFix == string.Empty)
            {
                var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Any, 0);
                listener.Start();
                Constants._randomFix = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port.ToString();
                listener.Stop();
            }
            if (Constants._enableRandomFix && Constants._randomFix != string.Empty)
            {
                uri = new Uri(uri.AbsoluteUri.Replace(":3721", $":{Constants._randomFix}"));
            }
            //初始化服务终结点地址
            _endpointAddress = new EndpointAddress(uri.AbsoluteUri);
        }

        /// <summary>
        /// Keeps the base loading of configuration; the config-driven endpoint is set up later,
        /// when OnOpening calls CreateDescription.
        /// </summary>
        protected override void ApplyConfiguration()
        {
            base.ApplyConfiguration();
            return;
        }

        /// <summary>
        /// 进行服务具体绑定、终结点等创建
        /// </summary>
        protected void CreateDescription()
        {
            // Looks up the config entry by service type name first, then by matching its first
            // endpoint's contract with the contract type, so each config entry needs an endpoint.
            ServiceElement selectedService = null;
            // Null when the Uri constructor was used, so nothing is read from config then.
            if (_serviceConfig == null)
            {
                return;
            }
            //通过配置文件中的服务名进行查找，如果没找到服务则通过Endpoint中的contact名称进行查找
            foreach (ServiceElement se in _serviceConfig.Services.Services)
            {
                if (se.Name == _serviceName)
                {
                    selectedService = se;
                    break;
                }
            }
            if (selectedService == null)
            {
                foreach (ServiceElement se in _serviceConfig.Services.Services)
                {
                    if (se.Endpoints[0].Contract == contractType.FullName)
                    {
                        selectedService = se;
                        break;
                    }
                }
            }
            if (selectedService != null)
            {
                //建立服务行为
                if (!string.IsNullOrEmpty(selectedService.BehaviorConfiguration))
                {
                    AddBehaviors(selectedService.BehaviorConfiguration, Description);
                }

                //加载终结点（如果服务中已经有了一个EndPoint示例，那么这里不会进行任何自动化的加载，所以我做了一个验证）
                if (Description.Endpoints.Count == 0)
                {
                    // A ServiceEndpoint built from only a contract description has no address or
                    // binding yet, so the checks below fill both from this host and its config
                    // entry.
                    var serviceEndpoint = new ServiceEndpoint(ContractDescription.GetContract(contractType, serviceType));
                    if (serviceEndpoint != null)
                    {
                        //终结点地址加载
                        if (serviceEndpoint.Address == null)
                        {
                            serviceEndpoint.Address = _endpointAddress;
                        }
                        //终结点绑定
                        if (serviceEndpoint.Binding == null)
                        {
                            // Throws when the config entry has zero or several endpoints; see
                            // CreateBinding.
                            serviceEndpoint.Binding = CreateBinding(selectedService);
                        }
                        //终结点行为加载
                        if (serviceEndpoint.EndpointBehaviors.Count == 0 && !string.IsNullOrEmpty(selectedService.Endpoints[0].BehaviorConfiguration))
                        {
                            AddEndpointBehaviors(selectedService.Endpoints[0].BehaviorConfiguration, serviceEndpoint);
                        }
                        Description.Endpoints.Add(serviceEndpoint);
                    }
                }
                //设置服务名称
                Description.Name = selectedService.Name;
            }
        }

        /// <summary>
        /// Looks up the named endpoint behavior in config and turns each extension element into a
        /// behavior by calling its CreateBehavior through reflection, because
        /// BehaviorExtensionElement exposes that method only as protected internal. Null results
        /// are skipped.
        /// </summary>
        private void AddEndpointBehaviors(String behaviorConfiguration, ServiceEndpoint endPoint)
        {
            EndpointBehaviorElement behaviorElementConfig = _serviceConfig.Behaviors.EndpointBehaviors[behaviorConfiguration];
            for (int i = 0; i < behaviorElementConfig.Count; i++)
            {
                BehaviorExtensionElement behaviorExtension = behaviorElementConfig[i];
                object extension = behaviorExtension.GetType().InvokeMember("CreateBehavior",
                    System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic,
                    null, behaviorExtension, null);
                if (extension != null)
                {
                    endPoint.Behaviors.Add((IEndpointBehavior)extension);
                }
            }
        }

        /// <summary>
        /// Uses the entry's single endpoint. GetBinding first creates the concrete binding from the
        /// binding section name. Then the first configured binding whose name matches the
        /// endpoint's bindingConfiguration, ignoring case, is applied to it. With no match, the
        /// default binding is returned unchanged.
        /// </summary>
        private System.ServiceModel.Channels.Binding CreateBinding(ServiceElement selectedService)
        {
            //只有一个终结点时进行加载
            if (selectedService.Endpoints.Count == 1)
            {
                System.ServiceModel.Configuration.BindingCollectionElement bindingElementCollection = _serviceConfig.Bindings[selectedService.Endpoints[0].Binding];
                System.ServiceModel.Channels.Binding resultBinding = null;
                //通过类型加载具体绑定
                resultBinding = GetBinding(selectedService.Endpoints[0].Binding);
                if (bindingElementCollection.ConfiguredBindings.Count > 0)
                {
                    foreach (IBindingConfigurationElement be in bindingElementCollection.ConfiguredBindings)
                    {
                        if (be != null && string.Equals(be.Name, selectedService.Endpoints[0].BindingConfiguration, StringComparison.InvariantCultureIgnoreCase))
                        {
                            be.ApplyConfiguration(resultBinding);
                            break;
                        }
                    }
                }
                return resultBinding;
            }
            else
            {
                // Reached when the entry lists zero endpoints or more than one.
                throw new ActionNotSupportedException("Not support multi endpoint or null endpoint.");
            }
        }

        /// <summary>
        /// Same as the overload above, without the single-endpoint check; CustomChannelFactory
        /// builds its binding with it from a client endpoint.
        /// </summary>
        internal static System.ServiceModel.Channels.Binding CreateBinding(ChannelEndpointElement endpointElement)
        {
            // Being static, this reads the section group through Constants.GetServiceConfig
            // instead of _serviceConfig.
            System.ServiceModel.Configuration.BindingCollectionElement bindingElementCollection = Constants.GetServiceConfig().Bindings[endpointElement.Binding];
            System.ServiceModel.Channels.Binding resultBinding = null;
            //通过类型加载具体绑定
            resultBinding = GetBinding(endpointElement.Binding);
            if (bindingElementCollection.ConfiguredBindings.Count > 0)
            {
                foreach (IBindingConfigurationElement be in bindingElementCollection.ConfiguredBindings)
                {
                    if (be != null && string.Equals(be.Name, endpointElement.BindingConfiguration, StringComparison.InvariantCultureIgnoreCase))
                    {
                        be.ApplyConfiguration(resultBinding);
                        break;
                    }
                }
            }
            return resultBinding;
        }

        /// <summary>
        /// Only the exact, case-sensitive section name "webHttpBinding" yields a binding; any other
        /// name gives null.
        /// </summary>
        private static System.ServiceModel.Channels.Binding GetBinding(String bindingType)
        {
            if (bindingType == "webHttpBinding")
            {
                return new WebHttpBinding();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Follows the same reflection path as AddEndpointBehaviors, but for service behaviors.
        /// Description.Behaviors is keyed by type and rejects a second behavior of a type it
        /// already holds. So any behavior already present under the config element's BehaviorType
        /// is removed first, and the config-built one takes its place.
        /// </summary>
        private void AddBehaviors(String behaviorConfiguration, ServiceDescription sd)
        {
            //通过系统配置文件获取服务行为并且超加载到服务中
            ServiceBehaviorElement behaviorElementConfig = _serviceConfig.Behaviors.ServiceBehaviors[behaviorConfiguration];
            for (int i = 0; i < behaviorElementConfig.Count; i++)
            {
                BehaviorExtensionElement behaviorExtension = behaviorElementConfig[i];
                object extension = behaviorExtension.GetType().InvokeMember("CreateBehavior",
                    System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic,
                    null, behaviorExtension, null);
                if (extension != null)
                {
                    if (sd.Behaviors.Contains(behaviorExtension.BehaviorType))
                    {
                        sd.Behaviors.Remove(behaviorExtension.BehaviorType);
                    }
                    sd.Behaviors.Add((IServiceBehavior)extension);
                }
            }
        }

        /// <summary>
        /// Variant that reads endpoint behaviors from a caller-supplied section group instead of
        /// _serviceConfig; CustomChannelFactory adds its endpoint behaviors with it.
        /// </summary>
        internal static void AddBehaviors(String behaviorConfiguration,
                                        ServiceEndpoint serviceEndpoint,
                                        ServiceModelSectionGroup group)
        {
            EndpointBehaviorElement behaviorElementConfig = group.Behaviors.EndpointBehaviors[behaviorConfiguration];
            for (int i = 0; i < behaviorElementConfig.Count; i++)
            {
                BehaviorExtensionElement behaviorExtension = behaviorElementConfig[i];
                object extension = behaviorExtension.GetType().InvokeMember("CreateBehavior",
                    System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic,
                    null, behaviorExtension, null);
                if (extension != null)
                {
                    serviceEndpoint.Behaviors.Add((IEndpointBehavior)extension);
                }
            }
        }

        /// <summary>
        /// All changes here are made before base.OnOpening, and so before the runtime is built from
        /// Description on open. CreateDescription must run first, so that the endpoint count below
        /// includes an endpoint built from config.
        /// </summary>
        protected override void OnOpening()
        {
            CreateDescription();

            ServiceEndpoint endpoint;
            if (Description.Endpoints.Count == 1)
            {
                endpoint = Description.Endpoints[0];
            }
            else if (Description.Endpoints.Count == 0)
            {
                // With no endpoint from config or code, a WebHttpBinding endpoint at relative
                // address "" listens on the base address itself.
                endpoint = AddServiceEndpoint(contractType, new WebHttpBinding(), "");
            }
            else
            {
                // More than one endpoint is not supported.
                throw new EndpointNotFoundException();
            }

            if (!allowSession)
            {
                // Without sessions, each call gets its own service instance and calls may run at
                // the same time. The ServiceBehaviorAttribute is found by exact type, so a
                // subclass of it would not match.
                endpoint.Contract.SessionMode = SessionMode.NotAllowed;

                var serviceBehavior = Description.Behaviors.FirstOrDefault(b => b.GetType() == typeof(ServiceBehaviorAttribute)) as ServiceBehaviorAttribute;
                serviceBehavior.ConcurrencyMode = ConcurrencyMode.Multiple;
                serviceBehavior.InstanceContextMode = InstanceContextMode.PerCall;
            }

            // ToList takes a snapshot, because AddCustomOperations adds OPTIONS operations to this
            // same Operations collection, which must not change while it is being enumerated.
            var customOperations = endpoint.Contract.Operations.Where(o => o.Behaviors.Find<CustomBehaviorAttribute>() != null).ToList();
            AddCustomOperations(endpoint, customOperations);

            // Help pages end up off either way: a WebHttpBehavior already present, found by exact
            // type, is changed in place, otherwise a new one is added with help off.
            var httpBehavior = endpoint.Behaviors.FirstOrDefault(b => b.GetType() == typeof(WebHttpBehavior)) as WebHttpBehavior;
            if (httpBehavior != null)
            {
                httpBehavior.HelpEnabled = false;
            }
            else
            {
                endpoint.Behaviors.Add(new WebHttpBehavior() { HelpEnabled = false });
            }

            // When dispatch is built, this installs a message inspector for the operations marked
            // with CustomBehaviorAttribute.
            endpoint.Behaviors.Add(new CustomEndpointBehavior());

            base.OnOpening();
        }

        /// <summary>
        /// A service type carrying [ServiceContract] is its own contract. Otherwise it must
        /// implement exactly one contract interface. With _enableGroup, of several the one that
        /// derives from all the others is used (ILCWcf for LCWcf), else the first.
        /// </summary>
        Type GetContractType(Type serviceType)
        {
            if (HasServiceContract(serviceType))
            {
                return serviceType;
            }

            var interfaces = serviceType.GetInterfaces().Where(i => HasServiceContract(i)).ToArray();
            // Runs from the constructors, so each exception below makes construction fail.
            switch (interfaces.Length)
            {
                case 0:
                    throw new InvalidOperationException("Service type " + serviceType.FullName + " does not implement any interface decorated with the ServiceContractAttribute.");

                case 1:
                    return interfaces[0];

                default:
                    if (Constants._enableGroup)
                    {
                        // For example, with A, B and C : A, B, every interface including C itself
                        // is assignable from C, so C is returned; A is not, since B is not
                        // assignable from it.
                        return interfaces.FirstOrDefault(i => interfaces.All(o => o.IsAssignableFrom(i))) ?? interfaces[0];
                    }
                    else
                    {
                        throw new InvalidOperationException($"Service type {serviceType.FullName} implements multiple interfaces decorated with the ServiceContractAttribute, not supported by this factory.");
                    }
            }
        }

        /// <summary>
        /// inherit is false, so the attribute must sit on the type itself; a class that only
        /// derives from a [ServiceContract] class is not its own contract.
        /// </summary>
        static bool HasServiceContract(Type type)
        {
            return Attribute.IsDefined(type, typeof(ServiceContractAttribute), false);
        }

        /// <summary>
        /// Adds one OPTIONS operation to the declaring contract for each distinct URI template
        /// among the given operations. Its CustomOperationBehavior records every HTTP method used
        /// at that template. Templates are keyed ignoring case, e.g. POST "users/{id}" and PUT
        /// "Users/{name}?x={x}" both normalize to the same key, giving a single OPTIONS operation
        /// that allows POST and PUT.
        /// </summary>
        void AddCustomOperations(ServiceEndpoint endpoint, List<OperationDescription> corsOperations)
        {
            var operations = new Dictionary<string, CustomOperationBehavior>(StringComparer.OrdinalIgnoreCase);

            foreach (var operation in corsOperations)
            {
                // GET operations are skipped. One-way operations are skipped too; they have only
                // an input message, while Messages[1] below needs an output message.
                if (operation.Behaviors.Find<WebGetAttribute>() == null && !operation.IsOneWay)
                {
                    string template;
                    var wia = operation.Behaviors.Find<WebInvokeAttribute>();
                    if (wia != null && wia.UriTemplate != null)
                    {
                        template = NormalizeTemplate(wia.UriTemplate);
                    }
                    else
                    {
                        // Without a UriTemplate the operation name serves as the template, as in
                        // WCF's default web template; this name is not normalized.
                        template = operation.Name;
                    }
                    // POST is assumed when no method is given, as with WebInvoke's own default.
                    string method = (wia != null && wia.Method != null) ? wia.Method : "POST";

                    CustomOperationBehavior behavior;
                    if (operations.ContainsKey(template))
                    {
                        behavior = operations[template];
                        behavior.AddAllowedMethod(method);
                    }
                    else
                    {
                        var contract = operation.DeclaringContract;

                        // The _acao_ suffix keeps the added operation's name and actions apart
                        // from those of the original operation.
                        var options = new OperationDescription(operation.Name + "_acao_", contract);

                        var options_in = new MessageDescription($"{operation.Messages[0].Action}_acao_", MessageDirection.Input);
                        // Input and return are both typed as Message, so the raw request comes in
                        // and a raw reply goes out without parameter mapping.
                        options_in.Body.Parts.Add(new MessagePartDescription("input", contract.Namespace) { Index = 0, Type = typeof(Message) });
                        options.Messages.Add(options_in);

                        var options_out = new MessageDescription($"{operation.Messages[1].Action}_acao_", MessageDirection.Output);
                        options_out.Body.ReturnValue = new MessagePartDescription($"{options.Name}Return", contract.Namespace) { Type = typeof(Message) };
                        options.Messages.Add(options_out);

                        var to = new WebInvokeAttribute();
                        to.UriTemplate = template;
                        to.Method = "OPTIONS";
                        options.Behaviors.Add(to);

                        // An operation built by hand gets no serializer behavior of its own,
                        // unlike those read from the contract type, so one is added here.
                        options.Behaviors.Add(new DataContractSerializerOperationBehavior(options));

                        behavior = new CustomOperationBehavior(options);
                        behavior.AddAllowedMethod(method);
                        options.Behaviors.Add(behavior);

                        // Later operations with the same template only add their method to this
                        // behavior.
                        operations.Add(template, behavior);

                        contract.Operations.Add(options);
                    }
                }
            }
        }

        string NormalizeTemplate(string uriTemplate)
        {
            var qs = uriTemplate.IndexOf('?');
            if (qs >= 0)
            {
                uriTemplate = uriTemplate.Substring(0, qs);
            }

            int start;
            while ((start = uriTemplate.IndexOf('{')) >= 0)
            {
                var end = uriTemplate.IndexOf('}', start);
                if (end >= 0)
                    uriTemplate = uriTemplate.Substring(0, start) + "*" + uriTemplate.Substring(end + 1);
                else
                    break;
            }

            return uriTemplate;
        }
    }

    /// <summary>
    /// Only dispatch is customized; the other three IEndpointBehavior members do nothing.
    /// </summary>
    class CustomEndpointBehavior : IEndpointBehavior
    {
        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        { }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        { }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
            // The operation list is read from the endpoint's contract when dispatch is built, not
            // when the host was constructed.
            var customOperations = endpoint.Contract.Operations.Where(o => o.Behaviors.Find<CustomBehaviorAttribute>() != null).ToList();
            endpointDispatcher.DispatchRuntime.MessageInspectors.Add(new CustomMessageInspector(customOperations));
        }

        public void Validate(ServiceEndpoint endpoint)
        { }
    }
}
