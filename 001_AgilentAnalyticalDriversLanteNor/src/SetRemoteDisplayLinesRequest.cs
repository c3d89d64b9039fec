namespace Agilent.Analytical.Drivers.LanteNor {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SetRemoteDisplayLinesRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
        public string RequestHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetRemoteDisplayLinesRequest", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public DisplayLines SetRemoteDisplayLinesRequest1;
        
        public SetRemoteDisplayLinesRequest() {
        }
        
        public SetRemoteDisplayLinesRequest(string RequestHeader, DisplayLines SetRemoteDisplayLinesRequest1) {
            this.RequestHeader = RequestHeader;
            this.SetRemoteDisplayLinesRequest1 = SetRemoteDisplayLinesRequest1;
        }
    }
}
