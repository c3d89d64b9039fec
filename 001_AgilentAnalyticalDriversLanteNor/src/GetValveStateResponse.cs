using System.CodeDom.Compiler;
using System.Diagnostics;
using System.ServiceModel;
using System.Xml.Serialization;

namespace Agilent.Analytical.Drivers.LanteNor
{
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped = false)]
    public class GetValveStateResponse
    {

        [System.ServiceModel.MessageBodyMemberAttribute(Name = "GetValveStateResponse", Namespace = "http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order = 0)]
        public bool GetValveStateResponse1;

        public GetValveStateResponse()
        {
        }

        public GetValveStateResponse(bool GetValveStateResponse1)
        {
            this.GetValveStateResponse1 = GetValveStateResponse1;
        }
    }
}
