using System.CodeDom.Compiler;
using System.Diagnostics;
using System.ServiceModel;
using System.Xml.Serialization;

namespace Agilent.Analytical.Drivers.LanteNor
{
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped = false)]
    public class GetVialIDResponse
    {

        [System.ServiceModel.MessageBodyMemberAttribute(Name = "GetVialIDResponse", Namespace = "http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order = 0)]
        public byte GetVialIDResponse1;

        public GetVialIDResponse()
        {
        }

        public GetVialIDResponse(byte GetVialIDResponse1)
        {
            this.GetVialIDResponse1 = GetVialIDResponse1;
        }
    }
}
