namespace Agilent.Analytical.Drivers.LanteNor {
    using System.Diagnostics;
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ReleaseLicenseRequest {
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
        public string RequestHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ReleaseLicenseRequest", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public object ReleaseLicenseRequest1;
        
        public ReleaseLicenseRequest() {
        }
        
        public ReleaseLicenseRequest(string RequestHeader, object ReleaseLicenseRequest1) {
            this.RequestHeader = RequestHeader;
            this.ReleaseLicenseRequest1 = ReleaseLicenseRequest1;
        }
    }
}
