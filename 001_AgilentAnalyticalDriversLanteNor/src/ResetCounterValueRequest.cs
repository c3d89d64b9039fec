namespace Agilent.Analytical.Drivers.LanteNor {
    using System.Diagnostics;
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ResetCounterValueRequest {
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
        public string RequestHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ResetCounterValueRequest", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public Agilent.Analytical.Drivers.LanteNor.CounterSelector ResetCounterValueRequest1;
        
        public ResetCounterValueRequest() {
        }
        
        public ResetCounterValueRequest(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.CounterSelector ResetCounterValueRequest1) {
            this.RequestHeader = RequestHeader;
            this.ResetCounterValueRequest1 = ResetCounterValueRequest1;
        }
    }
}
