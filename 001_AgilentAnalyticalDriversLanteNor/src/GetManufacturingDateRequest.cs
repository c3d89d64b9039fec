namespace Agilent.Analytical.Drivers.LanteNor {

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped = false)]
    public class GetManufacturingDateRequest
    {

        [System.ServiceModel.MessageHeaderAttribute(Namespace = "http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
        public string RequestHeader;

        [System.ServiceModel.MessageBodyMemberAttribute(Name = "GetManufacturingDateRequest", Namespace = "http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order = 0)]
        public object GetManufacturingDateRequest1;

        public GetManufacturingDateRequest()
        {
        }

        public GetManufacturingDateRequest(string RequestHeader, object GetManufacturingDateRequest1)
        {
            this.RequestHeader = RequestHeader;
            this.GetManufacturingDateRequest1 = GetManufacturingDateRequest1;
        }
    }
}
