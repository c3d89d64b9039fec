namespace Agilent.Analytical.Drivers.LanteNor {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetKeyboardLockRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
        public string RequestHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetKeyboardLockRequest", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public object GetKeyboardLockRequest1;
        
        public GetKeyboardLockRequest() {
        }
        
        public GetKeyboardLockRequest(string RequestHeader, object GetKeyboardLockRequest1) {
            this.RequestHeader = RequestHeader;
            this.GetKeyboardLockRequest1 = GetKeyboardLockRequest1;
        }
    }
}
