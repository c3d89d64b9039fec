namespace Agilent.Analytical.Drivers.LanteNor {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SetMethodNameResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetMethodNameResponse", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public object SetMethodNameResponse1;
        
        public SetMethodNameResponse() {
        }
        
        public SetMethodNameResponse(object SetMethodNameResponse1) {
            this.SetMethodNameResponse1 = SetMethodNameResponse1;
        }
    }
}
