namespace Agilent.Analytical.Drivers.LanteNor {
    using System.Diagnostics;
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class RenewLicenseRequest {
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
        public string RequestHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="RenewLicenseRequest", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public uint RenewLicenseRequest1;
        
        public RenewLicenseRequest() {
        }
        
        public RenewLicenseRequest(string RequestHeader, uint RenewLicenseRequest1) {
            this.RequestHeader = RequestHeader;
            this.RenewLicenseRequest1 = RenewLicenseRequest1;
        }
    }
}
