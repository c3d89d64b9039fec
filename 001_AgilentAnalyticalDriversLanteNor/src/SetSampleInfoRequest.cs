namespace Agilent.Analytical.Drivers.LanteNor {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SetSampleInfoRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
        public string RequestHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetSampleInfoRequest", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public SetSampleInfoRequestArgs SetSampleInfoRequest1;
        
        public SetSampleInfoRequest() {
        }
        
        public SetSampleInfoRequest(string RequestHeader, SetSampleInfoRequestArgs SetSampleInfoRequest1) {
            this.RequestHeader = RequestHeader;
            this.SetSampleInfoRequest1 = SetSampleInfoRequest1;
        }
    }
}
