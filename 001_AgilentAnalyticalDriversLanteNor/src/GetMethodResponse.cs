namespace Agilent.Analytical.Drivers.LanteNor {

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped = false)]
    public class GetMethodResponse
    {

        [System.ServiceModel.MessageBodyMemberAttribute(Name = "GetMethodResponse", Namespace = "http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order = 0)]
        public GetMethodResponseArgs GetMethodResponse1;

        public GetMethodResponse()
        {
        }

        public GetMethodResponse(GetMethodResponseArgs GetMethodResponse1)
        {
            this.GetMethodResponse1 = GetMethodResponse1;
        }
    }
}
