namespace Agilent.Analytical.Drivers.LanteNor {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SetInterlockResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetInterlockResponse", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public object SetInterlockResponse1;
        
        public SetInterlockResponse() {
        }
        
        public SetInterlockResponse(object SetInterlockResponse1) {
            this.SetInterlockResponse1 = SetInterlockResponse1;
        }
    }
}
