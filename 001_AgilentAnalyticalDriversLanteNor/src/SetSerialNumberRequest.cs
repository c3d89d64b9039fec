namespace Agilent.Analytical.Drivers.LanteNor {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SetSerialNumberRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
        public string RequestHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetSerialNumberRequest", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public string SetSerialNumberRequest1;
        
        public SetSerialNumberRequest() {
        }
        
        public SetSerialNumberRequest(string RequestHeader, string SetSerialNumberRequest1) {
            this.RequestHeader = RequestHeader;
            this.SetSerialNumberRequest1 = SetSerialNumberRequest1;
        }
    }
}
