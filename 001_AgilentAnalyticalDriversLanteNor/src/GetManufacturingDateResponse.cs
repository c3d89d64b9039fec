namespace Agilent.Analytical.Drivers.LanteNor {

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped = false)]
    public class GetManufacturingDateResponse
    {

        [System.ServiceModel.MessageBodyMemberAttribute(Name = "GetManufacturingDateResponse", Namespace = "http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order = 0)]
        public GetManufacturingDateResponseArgs GetManufacturingDateResponse1;

        public GetManufacturingDateResponse()
        {
        }

        public GetManufacturingDateResponse(GetManufacturingDateResponseArgs GetManufacturingDateResponse1)
        {
            this.GetManufacturingDateResponse1 = GetManufacturingDateResponse1;
        }
    }
}
