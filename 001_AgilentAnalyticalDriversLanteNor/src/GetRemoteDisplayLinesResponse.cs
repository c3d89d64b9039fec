namespace Agilent.Analytical.Drivers.LanteNor {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetRemoteDisplayLinesResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetRemoteDisplayLinesResponse", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public DisplayLines GetRemoteDisplayLinesResponse1;
        
        public GetRemoteDisplayLinesResponse() {
        }
        
        public GetRemoteDisplayLinesResponse(DisplayLines GetRemoteDisplayLinesResponse1) {
            this.GetRemoteDisplayLinesResponse1 = GetRemoteDisplayLinesResponse1;
        }
    }
}
