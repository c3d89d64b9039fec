namespace Agilent.Analytical.Drivers.LanteNor {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SetClockDateTimeEvent {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public SetClockDateTimeEventArgs SetClockDateTimeEventNotification;
        
        public SetClockDateTimeEvent() {
        }
        
        public SetClockDateTimeEvent(SetClockDateTimeEventArgs SetClockDateTimeEventNotification) {
            this.SetClockDateTimeEventNotification = SetClockDateTimeEventNotification;
        }
    }
}
