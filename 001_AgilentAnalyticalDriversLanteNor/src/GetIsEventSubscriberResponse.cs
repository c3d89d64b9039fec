namespace Agilent.Analytical.Drivers.LanteNor {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetIsEventSubscriberResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetIsEventSubscriberResponse", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public bool GetIsEventSubscriberResponse1;
        
        public GetIsEventSubscriberResponse() {
        }
        
        public GetIsEventSubscriberResponse(bool GetIsEventSubscriberResponse1) {
            this.GetIsEventSubscriberResponse1 = GetIsEventSubscriberResponse1;
        }
    }
}
