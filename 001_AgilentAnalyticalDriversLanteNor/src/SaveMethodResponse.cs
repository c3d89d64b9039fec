namespace Agilent.Analytical.Drivers.LanteNor {
    using System.Diagnostics;
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SaveMethodResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SaveMethodResponse", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public Agilent.Analytical.Drivers.LanteNor.SaveMethodResponseArgs SaveMethodResponse1;
        
        public SaveMethodResponse() {
        }
        
        public SaveMethodResponse(Agilent.Analytical.Drivers.LanteNor.SaveMethodResponseArgs SaveMethodResponse1) {
            this.SaveMethodResponse1 = SaveMethodResponse1;
        }
    }
}
