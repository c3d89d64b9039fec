namespace Agilent.Analytical.Drivers.LanteNor {

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped = false)]
    public class GetMethodCatalogResponse
    {

        [System.ServiceModel.MessageBodyMemberAttribute(Name = "GetMethodCatalogResponse", Namespace = "http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order = 0)]
        public MethodCatalog GetMethodCatalogResponse1;

        public GetMethodCatalogResponse()
        {
        }

        public GetMethodCatalogResponse(MethodCatalog GetMethodCatalogResponse1)
        {
            this.GetMethodCatalogResponse1 = GetMethodCatalogResponse1;
        }
    }
}
