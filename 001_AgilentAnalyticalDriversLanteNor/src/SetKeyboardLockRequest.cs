namespace Agilent.Analytical.Drivers.LanteNor {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SetKeyboardLockRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
        public string RequestHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetKeyboardLockRequest", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public OnOffState SetKeyboardLockRequest1;
        
        public SetKeyboardLockRequest() {
        }
        
        public SetKeyboardLockRequest(string RequestHeader, OnOffState SetKeyboardLockRequest1) {
            this.RequestHeader = RequestHeader;
            this.SetKeyboardLockRequest1 = SetKeyboardLockRequest1;
        }
    }
}
