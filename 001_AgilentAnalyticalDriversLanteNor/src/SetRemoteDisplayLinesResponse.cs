namespace Agilent.Analytical.Drivers.LanteNor {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SetRemoteDisplayLinesResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetRemoteDisplayLinesResponse", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public object SetRemoteDisplayLinesResponse1;
        
        public SetRemoteDisplayLinesResponse() {
        }
        
        public SetRemoteDisplayLinesResponse(object SetRemoteDisplayLinesResponse1) {
            this.SetRemoteDisplayLinesResponse1 = SetRemoteDisplayLinesResponse1;
        }
    }
}
