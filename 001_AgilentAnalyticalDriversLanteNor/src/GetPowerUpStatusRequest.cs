namespace Agilent.Analytical.Drivers.LanteNor {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetPowerUpStatusRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
        public string RequestHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetPowerUpStatusRequest", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public object GetPowerUpStatusRequest1;
        
        public GetPowerUpStatusRequest() {
        }
        
        public GetPowerUpStatusRequest(string RequestHeader, object GetPowerUpStatusRequest1) {
            this.RequestHeader = RequestHeader;
            this.GetPowerUpStatusRequest1 = GetPowerUpStatusRequest1;
        }
    }
}
