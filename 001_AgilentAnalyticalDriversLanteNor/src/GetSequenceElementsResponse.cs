using System.CodeDom.Compiler;
using System.Diagnostics;
using System.ServiceModel;
using System.Xml.Serialization;

namespace Agilent.Analytical.Drivers.LanteNor
{
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped = false)]
    public class GetSequenceElementsResponse
    {

        [System.ServiceModel.MessageBodyMemberAttribute(Name = "GetSequenceElementsResponse", Namespace = "http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order = 0)]
        public GetSequenceElementsResponseArgs GetSequenceElementsResponse1;

        public GetSequenceElementsResponse()
        {
        }

        public GetSequenceElementsResponse(GetSequenceElementsResponseArgs GetSequenceElementsResponse1)
        {
            this.GetSequenceElementsResponse1 = GetSequenceElementsResponse1;
        }
    }
}
