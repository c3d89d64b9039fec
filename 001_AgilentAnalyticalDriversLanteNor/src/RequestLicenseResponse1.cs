namespace Agilent.Analytical.Drivers.LanteNor {
    using System.Diagnostics;
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class RequestLicenseResponse1 {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public Agilent.Analytical.Drivers.LanteNor.RequestLicenseResponse RequestLicenseResponse;
        
        public RequestLicenseResponse1() {
        }
        
        public RequestLicenseResponse1(Agilent.Analytical.Drivers.LanteNor.RequestLicenseResponse RequestLicenseResponse) {
            this.RequestLicenseResponse = RequestLicenseResponse;
        }
    }
}
