namespace Agilent.Analytical.Drivers.LanteNor {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SaveSequenceResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SaveSequenceResponse", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public SaveSequenceResponseArgs SaveSequenceResponse1;
        
        public SaveSequenceResponse() {
        }
        
        public SaveSequenceResponse(SaveSequenceResponseArgs SaveSequenceResponse1) {
            this.SaveSequenceResponse1 = SaveSequenceResponse1;
        }
    }
}
