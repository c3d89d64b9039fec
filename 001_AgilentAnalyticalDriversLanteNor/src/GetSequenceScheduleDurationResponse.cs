using System.CodeDom.Compiler;
using System.Diagnostics;
using System.ServiceModel;
using System.Xml.Serialization;

namespace Agilent.Analytical.Drivers.LanteNor
{
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped = false)]
    public class GetSequenceScheduleDurationResponse
    {

        [System.ServiceModel.MessageBodyMemberAttribute(Name = "GetSequenceScheduleDurationResponse", Namespace = "http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order = 0)]
        public SequenceScheduleDuration GetSequenceScheduleDurationResponse1;

        public GetSequenceScheduleDurationResponse()
        {
        }

        public GetSequenceScheduleDurationResponse(SequenceScheduleDuration GetSequenceScheduleDurationResponse1)
        {
            this.GetSequenceScheduleDurationResponse1 = GetSequenceScheduleDurationResponse1;
        }
    }
}
