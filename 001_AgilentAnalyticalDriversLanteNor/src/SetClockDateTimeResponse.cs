namespace Agilent.Analytical.Drivers.LanteNor {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SetClockDateTimeResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetClockDateTimeResponse", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public object SetClockDateTimeResponse1;
        
        public SetClockDateTimeResponse() {
        }
        
        public SetClockDateTimeResponse(object SetClockDateTimeResponse1) {
            this.SetClockDateTimeResponse1 = SetClockDateTimeResponse1;
        }
    }
}
