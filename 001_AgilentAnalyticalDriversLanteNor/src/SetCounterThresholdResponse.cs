namespace Agilent.Analytical.Drivers.LanteNor {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SetCounterThresholdResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetCounterThresholdResponse", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public object SetCounterThresholdResponse1;
        
        public SetCounterThresholdResponse() {
        }
        
        public SetCounterThresholdResponse(object SetCounterThresholdResponse1) {
            this.SetCounterThresholdResponse1 = SetCounterThresholdResponse1;
        }
    }
}
