namespace Agilent.Analytical.Drivers.LanteNor {
    using System.Diagnostics;
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ResetCounterThresholdResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ResetCounterThresholdResponse", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public object ResetCounterThresholdResponse1;
        
        public ResetCounterThresholdResponse() {
        }
        
        public ResetCounterThresholdResponse(object ResetCounterThresholdResponse1) {
            this.ResetCounterThresholdResponse1 = ResetCounterThresholdResponse1;
        }
    }
}
