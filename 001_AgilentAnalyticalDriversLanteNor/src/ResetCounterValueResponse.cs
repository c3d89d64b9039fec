namespace Agilent.Analytical.Drivers.LanteNor {
    using System.Diagnostics;
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ResetCounterValueResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ResetCounterValueResponse", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public object ResetCounterValueResponse1;
        
        public ResetCounterValueResponse() {
        }
        
        public ResetCounterValueResponse(object ResetCounterValueResponse1) {
            this.ResetCounterValueResponse1 = ResetCounterValueResponse1;
        }
    }
}
