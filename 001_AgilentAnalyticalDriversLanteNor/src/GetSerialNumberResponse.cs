using System.CodeDom.Compiler;
using System.Diagnostics;
using System.ServiceModel;
using System.Xml.Serialization;

namespace Agilent.Analytical.Drivers.LanteNor
{
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped = false)]
    public class GetSerialNumberResponse
    {

        [System.ServiceModel.MessageBodyMemberAttribute(Name = "GetSerialNumberResponse", Namespace = "http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order = 0)]
        public string GetSerialNumberResponse1;

        public GetSerialNumberResponse()
        {
        }

        public GetSerialNumberResponse(string GetSerialNumberResponse1)
        {
            this.GetSerialNumberResponse1 = GetSerialNumberResponse1;
        }
    }
}
