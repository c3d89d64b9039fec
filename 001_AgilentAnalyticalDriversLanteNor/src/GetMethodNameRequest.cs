namespace Agilent.Analytical.Drivers.LanteNor {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetMethodNameRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
        public string RequestHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetMethodNameRequest", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public StorageObjectSelector GetMethodNameRequest1;
        
        public GetMethodNameRequest() {
        }
        
        public GetMethodNameRequest(string RequestHeader, StorageObjectSelector GetMethodNameRequest1) {
            this.RequestHeader = RequestHeader;
            this.GetMethodNameRequest1 = GetMethodNameRequest1;
        }
    }
}
