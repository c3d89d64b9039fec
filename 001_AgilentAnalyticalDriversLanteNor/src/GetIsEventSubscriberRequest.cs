namespace Agilent.Analytical.Drivers.LanteNor {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetIsEventSubscriberRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
        public string RequestHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetIsEventSubscriberRequest", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(DataType="anyURI")]
        public string GetIsEventSubscriberRequest1;
        
        public GetIsEventSubscriberRequest() {
        }
        
        public GetIsEventSubscriberRequest(string RequestHeader, string GetIsEventSubscriberRequest1) {
            this.RequestHeader = RequestHeader;
            this.GetIsEventSubscriberRequest1 = GetIsEventSubscriberRequest1;
        }
    }
}
