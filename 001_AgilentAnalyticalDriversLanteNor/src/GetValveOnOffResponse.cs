using System.CodeDom.Compiler;
using System.Diagnostics;
using System.ServiceModel;
using System.Xml.Serialization;

namespace Agilent.Analytical.Drivers.LanteNor
{
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped = false)]
    public class GetValveOnOffResponse
    {

        [System.ServiceModel.MessageBodyMemberAttribute(Name = "GetValveOnOffResponse", Namespace = "http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order = 0)]
        public ValveArgs GetValveOnOffResponse1;

        public GetValveOnOffResponse()
        {
        }

        public GetValveOnOffResponse(ValveArgs GetValveOnOffResponse1)
        {
            this.GetValveOnOffResponse1 = GetValveOnOffResponse1;
        }
    }
}
