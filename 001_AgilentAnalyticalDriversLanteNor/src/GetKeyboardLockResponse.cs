namespace Agilent.Analytical.Drivers.LanteNor {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetKeyboardLockResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetKeyboardLockResponse", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public OnOffState GetKeyboardLockResponse1;
        
        public GetKeyboardLockResponse() {
        }
        
        public GetKeyboardLockResponse(OnOffState GetKeyboardLockResponse1) {
            this.GetKeyboardLockResponse1 = GetKeyboardLockResponse1;
        }
    }
}
