namespace Agilent.Analytical.Drivers.LanteNor {
    using System.Diagnostics;
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ReleaseLicenseResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ReleaseLicenseResponse", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public object ReleaseLicenseResponse1;
        
        public ReleaseLicenseResponse() {
        }
        
        public ReleaseLicenseResponse(object ReleaseLicenseResponse1) {
            this.ReleaseLicenseResponse1 = ReleaseLicenseResponse1;
        }
    }
}
