namespace Agilent.Analytical.Drivers.LanteNor {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SequenceChangeEvent {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public SequenceChangeEventArgs SequenceChangeEventNotification;
        
        public SequenceChangeEvent() {
        }
        
        public SequenceChangeEvent(SequenceChangeEventArgs SequenceChangeEventNotification) {
            this.SequenceChangeEventNotification = SequenceChangeEventNotification;
        }
    }
}
