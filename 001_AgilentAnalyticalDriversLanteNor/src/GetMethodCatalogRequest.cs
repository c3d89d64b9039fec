namespace Agilent.Analytical.Drivers.LanteNor {

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped = false)]
    public class GetMethodCatalogRequest
    {

        [System.ServiceModel.MessageHeaderAttribute(Namespace = "http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
        public string RequestHeader;

        [System.ServiceModel.MessageBodyMemberAttribute(Name = "GetMethodCatalogRequest", Namespace = "http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order = 0)]
        public StorageDomainSelector GetMethodCatalogRequest1;

        public GetMethodCatalogRequest()
        {
        }

        public GetMethodCatalogRequest(string RequestHeader, StorageDomainSelector GetMethodCatalogRequest1)
        {
            this.RequestHeader = RequestHeader;
            this.GetMethodCatalogRequest1 = GetMethodCatalogRequest1;
        }
    }
}
