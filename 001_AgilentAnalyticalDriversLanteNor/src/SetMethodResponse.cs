namespace Agilent.Analytical.Drivers.LanteNor {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SetMethodResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetMethodResponse", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public SetMethodResponseArgs SetMethodResponse1;
        
        public SetMethodResponse() {
        }
        
        public SetMethodResponse(SetMethodResponseArgs SetMethodResponse1) {
            this.SetMethodResponse1 = SetMethodResponse1;
        }
    }
}
