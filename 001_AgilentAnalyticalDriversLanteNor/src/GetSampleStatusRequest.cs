namespace Agilent.Analytical.Drivers.LanteNor {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetSampleStatusRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
        public string RequestHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetSampleStatusRequest", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public byte GetSampleStatusRequest1;
        
        public GetSampleStatusRequest() {
        }
        
        public GetSampleStatusRequest(string RequestHeader, byte GetSampleStatusRequest1) {
            this.RequestHeader = RequestHeader;
            this.GetSampleStatusRequest1 = GetSampleStatusRequest1;
        }
    }
}
