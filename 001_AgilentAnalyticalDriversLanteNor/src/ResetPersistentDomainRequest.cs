namespace Agilent.Analytical.Drivers.LanteNor {
    using System.Diagnostics;
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ResetPersistentDomainRequest {
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
        public string RequestHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ResetPersistentDomainRequest", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public object ResetPersistentDomainRequest1;
        
        public ResetPersistentDomainRequest() {
        }
        
        public ResetPersistentDomainRequest(string RequestHeader, object ResetPersistentDomainRequest1) {
            this.RequestHeader = RequestHeader;
            this.ResetPersistentDomainRequest1 = ResetPersistentDomainRequest1;
        }
    }
}
