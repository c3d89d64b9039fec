namespace Agilent.Analytical.Drivers.LanteNor {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetLocalDisplayLinesResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetLocalDisplayLinesResponse", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public DisplayLines GetLocalDisplayLinesResponse1;
        
        public GetLocalDisplayLinesResponse() {
        }
        
        public GetLocalDisplayLinesResponse(DisplayLines GetLocalDisplayLinesResponse1) {
            this.GetLocalDisplayLinesResponse1 = GetLocalDisplayLinesResponse1;
        }
    }
}
