namespace Agilent.Analytical.Drivers.LanteNor {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SetMainframeOutputValuesRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
        public string RequestHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public MainFrameSetType SetMainframeOutRequest;
        
        public SetMainframeOutputValuesRequest() {
        }
        
        public SetMainframeOutputValuesRequest(string RequestHeader, MainFrameSetType SetMainframeOutRequest) {
            this.RequestHeader = RequestHeader;
            this.SetMainframeOutRequest = SetMainframeOutRequest;
        }
    }
}
