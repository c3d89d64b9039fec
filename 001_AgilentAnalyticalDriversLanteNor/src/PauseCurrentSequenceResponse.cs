namespace Agilent.Analytical.Drivers.LanteNor {
    using System.Diagnostics;
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class PauseCurrentSequenceResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="PauseCurrentSequenceResponse", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public object PauseCurrentSequenceResponse1;
        
        public PauseCurrentSequenceResponse() {
        }
        
        public PauseCurrentSequenceResponse(object PauseCurrentSequenceResponse1) {
            this.PauseCurrentSequenceResponse1 = PauseCurrentSequenceResponse1;
        }
    }
}
