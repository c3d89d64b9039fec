namespace Agilent.Analytical.Drivers.LanteNor {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SetSerialNumberResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetSerialNumberResponse", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public object SetSerialNumberResponse1;
        
        public SetSerialNumberResponse() {
        }
        
        public SetSerialNumberResponse(object SetSerialNumberResponse1) {
            this.SetSerialNumberResponse1 = SetSerialNumberResponse1;
        }
    }
}
