namespace Agilent.Analytical.Drivers.LanteNor {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SetGCInfoRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
        public string RequestHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetGCInfoRequest", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public GCInformation SetGCInfoRequest1;
        
        public SetGCInfoRequest() {
        }
        
        public SetGCInfoRequest(string RequestHeader, GCInformation SetGCInfoRequest1) {
            this.RequestHeader = RequestHeader;
            this.SetGCInfoRequest1 = SetGCInfoRequest1;
        }
    }
}
