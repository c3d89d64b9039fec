namespace Agilent.Analytical.Drivers.LanteNor {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SetKeyboardLockResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetKeyboardLockResponse", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public object SetKeyboardLockResponse1;
        
        public SetKeyboardLockResponse() {
        }
        
        public SetKeyboardLockResponse(object SetKeyboardLockResponse1) {
            this.SetKeyboardLockResponse1 = SetKeyboardLockResponse1;
        }
    }
}
