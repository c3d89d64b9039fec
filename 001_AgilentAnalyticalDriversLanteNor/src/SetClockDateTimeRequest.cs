namespace Agilent.Analytical.Drivers.LanteNor {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SetClockDateTimeRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
        public string RequestHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetClockDateTimeRequest", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public ClockDateTime SetClockDateTimeRequest1;
        
        public SetClockDateTimeRequest() {
        }
        
        public SetClockDateTimeRequest(string RequestHeader, ClockDateTime SetClockDateTimeRequest1) {
            this.RequestHeader = RequestHeader;
            this.SetClockDateTimeRequest1 = SetClockDateTimeRequest1;
        }
    }
}
