namespace Agilent.Analytical.Drivers.LanteNor {

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped = false)]
    public class GetMethodPlusRequest
    {

        [System.ServiceModel.MessageHeaderAttribute(Namespace = "http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
        public string RequestHeader;

        [System.ServiceModel.MessageBodyMemberAttribute(Name = "GetMethodPlusRequest", Namespace = "http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order = 0)]
        public GetMethodPlusRequestArgs GetMethodPlusRequest1;

        public GetMethodPlusRequest()
        {
        }

        public GetMethodPlusRequest(string RequestHeader, GetMethodPlusRequestArgs GetMethodPlusRequest1)
        {
            this.RequestHeader = RequestHeader;
            this.GetMethodPlusRequest1 = GetMethodPlusRequest1;
        }
    }
}
