using System.CodeDom.Compiler;
using System.Diagnostics;
using System.ServiceModel;
using System.Xml.Serialization;

namespace Agilent.Analytical.Drivers.LanteNor
{
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped = false)]
    public class GetSequenceSuccessorResponse
    {

        [System.ServiceModel.MessageBodyMemberAttribute(Name = "GetSequenceSuccessorResponse", Namespace = "http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order = 0)]
        public SequenceElementSelector GetSequenceSuccessorResponse1;

        public GetSequenceSuccessorResponse()
        {
        }

        public GetSequenceSuccessorResponse(SequenceElementSelector GetSequenceSuccessorResponse1)
        {
            this.GetSequenceSuccessorResponse1 = GetSequenceSuccessorResponse1;
        }
    }
}
