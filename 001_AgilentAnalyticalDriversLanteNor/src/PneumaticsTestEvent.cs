namespace Agilent.Analytical.Drivers.LanteNor {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class PneumaticsTestEvent {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public PneumaticTestResultEventArgs PneumaticsTestEventNotification;
        
        public PneumaticsTestEvent() {
        }
        
        public PneumaticsTestEvent(PneumaticTestResultEventArgs PneumaticsTestEventNotification) {
            this.PneumaticsTestEventNotification = PneumaticsTestEventNotification;
        }
    }
}
