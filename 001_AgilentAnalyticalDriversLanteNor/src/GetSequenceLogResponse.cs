using System.CodeDom.Compiler;
using System.Diagnostics;
using System.ServiceModel;
using System.Xml.Serialization;

namespace Agilent.Analytical.Drivers.LanteNor
{
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped = false)]
    public class GetSequenceLogResponse
    {

        [System.ServiceModel.MessageBodyMemberAttribute(Name = "GetSequenceLogResponse", Namespace = "http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order = 0)]
        public SequenceLog GetSequenceLogResponse1;

        public GetSequenceLogResponse()
        {
        }

        public GetSequenceLogResponse(SequenceLog GetSequenceLogResponse1)
        {
            this.GetSequenceLogResponse1 = GetSequenceLogResponse1;
        }
    }
}
