namespace Agilent.Analytical.Drivers.LanteNor {
    using System.Diagnostics;
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ResumeCurrentSequenceRequest {
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
        public string RequestHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ResumeCurrentSequenceRequest", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public object ResumeCurrentSequenceRequest1;
        
        public ResumeCurrentSequenceRequest() {
        }
        
        public ResumeCurrentSequenceRequest(string RequestHeader, object ResumeCurrentSequenceRequest1) {
            this.RequestHeader = RequestHeader;
            this.ResumeCurrentSequenceRequest1 = ResumeCurrentSequenceRequest1;
        }
    }
}
