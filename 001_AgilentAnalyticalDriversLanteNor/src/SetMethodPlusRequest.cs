namespace Agilent.Analytical.Drivers.LanteNor {

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped = false)]
    public class SetMethodPlusRequest
    {

        [System.ServiceModel.MessageHeaderAttribute(Namespace = "http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
        public string RequestHeader;

        [System.ServiceModel.MessageBodyMemberAttribute(Name = "SetMethodPlusRequest", Namespace = "http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order = 0)]
        public SetMethodPlusRequestArgs SetMethodPlusRequest1;

        public SetMethodPlusRequest()
        {
        }

        public SetMethodPlusRequest(string RequestHeader, SetMethodPlusRequestArgs SetMethodPlusRequest1)
        {
            this.RequestHeader = RequestHeader;
            this.SetMethodPlusRequest1 = SetMethodPlusRequest1;
        }
    }
}
