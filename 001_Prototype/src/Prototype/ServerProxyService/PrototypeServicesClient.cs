namespace Prototype.ServerProxyService {
    using System.Diagnostics;
    using System.ServiceModel;
    using System.Xml.Schema;
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class PrototypeServicesClient : System.ServiceModel.ClientBase<IPrototypeServices>, IPrototypeServices {
        
        public PrototypeServicesClient() {
        }
        
        public PrototypeServicesClient(string endpointConfigurationName) : 
                base(GetBinding(endpointConfigurationName), new System.ServiceModel.EndpointAddress(ServiceRequestHandler.GetServiceUrl())) {
        }
        
        public PrototypeServicesClient(string endpointConfigurationName, string remoteAddress) : 
                base(GetBinding(endpointConfigurationName), new System.ServiceModel.EndpointAddress(remoteAddress)) {
        }
        
        public PrototypeServicesClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(GetBinding(endpointConfigurationName), remoteAddress) {
        }
        
        /// <summary>
        /// The binding an endpoint configuration name stands for: the WS binding for the https
        /// endpoint, the basic HTTP binding otherwise (this edition reads no endpoint configuration).
        /// </summary>
        private static System.ServiceModel.Channels.Binding GetBinding(string endpointConfigurationName) {
            if (endpointConfigurationName.StartsWith("WSHttpBinding")) {
                return new System.ServiceModel.WSHttpBinding(System.ServiceModel.SecurityMode.Transport);
            }
            return new System.ServiceModel.BasicHttpBinding();
        }
        
        public PrototypeServicesClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public string ProcessRequest(bool encrypted, string requestXML) {
            return base.Channel.ProcessRequest(encrypted, requestXML);
        }
    }
}
