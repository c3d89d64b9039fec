namespace Agilent.Analytical.Drivers.LanteNor {

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped = false)]
    public class GetMethodRequest
    {

        [System.ServiceModel.MessageHeaderAttribute(Namespace = "http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
        public string RequestHeader;

        [System.ServiceModel.MessageBodyMemberAttribute(Name = "GetMethodRequest", Namespace = "http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order = 0)]
        public StorageObjectSelector GetMethodRequest1;

        public GetMethodRequest()
        {
        }

        public GetMethodRequest(string RequestHeader, StorageObjectSelector GetMethodRequest1)
        {
            this.RequestHeader = RequestHeader;
            this.GetMethodRequest1 = GetMethodRequest1;
        }
    }
}
