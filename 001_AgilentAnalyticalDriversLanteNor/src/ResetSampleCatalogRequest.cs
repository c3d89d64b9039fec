namespace Agilent.Analytical.Drivers.LanteNor {
    using System.Diagnostics;
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ResetSampleCatalogRequest {
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
        public string RequestHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ResetSampleCatalogRequest", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public object ResetSampleCatalogRequest1;
        
        public ResetSampleCatalogRequest() {
        }
        
        public ResetSampleCatalogRequest(string RequestHeader, object ResetSampleCatalogRequest1) {
            this.RequestHeader = RequestHeader;
            this.ResetSampleCatalogRequest1 = ResetSampleCatalogRequest1;
        }
    }
}
