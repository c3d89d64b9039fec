namespace Agilent.Analytical.Drivers.LanteNor {
    using System.Diagnostics;
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ResetPersistentDomainResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ResetPersistentDomainResponse", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public object ResetPersistentDomainResponse1;
        
        public ResetPersistentDomainResponse() {
        }
        
        public ResetPersistentDomainResponse(object ResetPersistentDomainResponse1) {
            this.ResetPersistentDomainResponse1 = ResetPersistentDomainResponse1;
        }
    }
}
