namespace Agilent.Analytical.Drivers.LanteNor {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetSampleStatusResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetSampleStatusResponse", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public SampleStatus GetSampleStatusResponse1;
        
        public GetSampleStatusResponse() {
        }
        
        public GetSampleStatusResponse(SampleStatus GetSampleStatusResponse1) {
            this.GetSampleStatusResponse1 = GetSampleStatusResponse1;
        }
    }
}
