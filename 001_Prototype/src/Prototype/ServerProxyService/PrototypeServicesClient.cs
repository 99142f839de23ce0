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
                base(endpointConfigurationName) {
        }
        
        public PrototypeServicesClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public PrototypeServicesClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public PrototypeServicesClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public string ProcessRequest(bool encrypted, string requestXML) {
            return base.Channel.ProcessRequest(encrypted, requestXML);
        }
    }
}
