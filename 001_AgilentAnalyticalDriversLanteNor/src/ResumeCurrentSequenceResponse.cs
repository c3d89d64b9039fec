namespace Agilent.Analytical.Drivers.LanteNor {
    using System.Diagnostics;
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ResumeCurrentSequenceResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ResumeCurrentSequenceResponse", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public object ResumeCurrentSequenceResponse1;
        
        public ResumeCurrentSequenceResponse() {
        }
        
        public ResumeCurrentSequenceResponse(object ResumeCurrentSequenceResponse1) {
            this.ResumeCurrentSequenceResponse1 = ResumeCurrentSequenceResponse1;
        }
    }
}
