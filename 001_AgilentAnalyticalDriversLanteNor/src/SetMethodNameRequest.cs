namespace Agilent.Analytical.Drivers.LanteNor {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SetMethodNameRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
        public string RequestHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetMethodNameRequest", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public SetMethodNameRequestArgs SetMethodNameRequest1;
        
        public SetMethodNameRequest() {
        }
        
        public SetMethodNameRequest(string RequestHeader, SetMethodNameRequestArgs SetMethodNameRequest1) {
            this.RequestHeader = RequestHeader;
            this.SetMethodNameRequest1 = SetMethodNameRequest1;
        }
    }
}
