namespace Agilent.Analytical.Drivers.LanteNor {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SetCounterThresholdRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
        public string RequestHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetCounterThresholdRequest", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public SetCounterThresholdRequestArgs SetCounterThresholdRequest1;
        
        public SetCounterThresholdRequest() {
        }
        
        public SetCounterThresholdRequest(string RequestHeader, SetCounterThresholdRequestArgs SetCounterThresholdRequest1) {
            this.RequestHeader = RequestHeader;
            this.SetCounterThresholdRequest1 = SetCounterThresholdRequest1;
        }
    }
}
