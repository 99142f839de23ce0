namespace Prototype.ServerProxyService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="ServerProxyService.IPrototypeServices")]
    public interface IPrototypeServices {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPrototypeServices/ProcessRequest", ReplyAction="http://tempuri.org/IPrototypeServices/ProcessRequestResponse")]
        string ProcessRequest(bool encrypted, string requestXML);
    }
}
