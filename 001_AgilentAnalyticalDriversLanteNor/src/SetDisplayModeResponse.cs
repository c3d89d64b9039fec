namespace Agilent.Analytical.Drivers.LanteNor {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SetDisplayModeResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetDisplayModeResponse", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public object SetDisplayModeResponse1;
        
        public SetDisplayModeResponse() {
        }
        
        public SetDisplayModeResponse(object SetDisplayModeResponse1) {
            this.SetDisplayModeResponse1 = SetDisplayModeResponse1;
        }
    }
}
