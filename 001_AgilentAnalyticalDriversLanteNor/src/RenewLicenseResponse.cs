namespace Agilent.Analytical.Drivers.LanteNor {
    using System.Diagnostics;
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class RenewLicenseResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="RenewLicenseResponse", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public object RenewLicenseResponse1;
        
        public RenewLicenseResponse() {
        }
        
        public RenewLicenseResponse(object RenewLicenseResponse1) {
            this.RenewLicenseResponse1 = RenewLicenseResponse1;
        }
    }
}
