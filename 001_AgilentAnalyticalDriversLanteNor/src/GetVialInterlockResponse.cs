using System.CodeDom.Compiler;
using System.Diagnostics;
using System.ServiceModel;
using System.Xml.Serialization;

namespace Agilent.Analytical.Drivers.LanteNor
{
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped = false)]
    public class GetVialInterlockResponse
    {

        [System.ServiceModel.MessageBodyMemberAttribute(Name = "GetVialInterlockResponse", Namespace = "http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order = 0)]
        public bool GetVialInterlockResponse1;

        public GetVialInterlockResponse()
        {
        }

        public GetVialInterlockResponse(bool GetVialInterlockResponse1)
        {
            this.GetVialInterlockResponse1 = GetVialInterlockResponse1;
        }
    }
}
