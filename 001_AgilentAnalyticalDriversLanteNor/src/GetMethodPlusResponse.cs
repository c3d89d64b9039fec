namespace Agilent.Analytical.Drivers.LanteNor {

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped = false)]
    public class GetMethodPlusResponse
    {

        [System.ServiceModel.MessageBodyMemberAttribute(Name = "GetMethodPlusResponse", Namespace = "http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order = 0)]
        public MethodPlus GetMethodPlusResponse1;

        public GetMethodPlusResponse()
        {
        }

        public GetMethodPlusResponse(MethodPlus GetMethodPlusResponse1)
        {
            this.GetMethodPlusResponse1 = GetMethodPlusResponse1;
        }
    }
}
