namespace Agilent.Analytical.Drivers.LanteNor {

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped = false)]
    public class SetMethodPlusResponse
    {

        [System.ServiceModel.MessageBodyMemberAttribute(Name = "SetMethodPlusResponse", Namespace = "http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order = 0)]
        public SetMethodPlusResponseArgs SetMethodPlusResponse1;

        public SetMethodPlusResponse()
        {
        }

        public SetMethodPlusResponse(SetMethodPlusResponseArgs SetMethodPlusResponse1)
        {
            this.SetMethodPlusResponse1 = SetMethodPlusResponse1;
        }
    }
}
