using System.CodeDom.Compiler;
using System.Diagnostics;
using System.ServiceModel;
using System.Xml.Serialization;

namespace Agilent.Analytical.Drivers.LanteNor
{
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped = false)]
    public class GetSequenceScheduleResponse
    {

        [System.ServiceModel.MessageBodyMemberAttribute(Name = "GetSequenceScheduleResponse", Namespace = "http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order = 0)]
        public GetSequenceScheduleResponseArgs GetSequenceScheduleResponse1;

        public GetSequenceScheduleResponse()
        {
        }

        public GetSequenceScheduleResponse(GetSequenceScheduleResponseArgs GetSequenceScheduleResponse1)
        {
            this.GetSequenceScheduleResponse1 = GetSequenceScheduleResponse1;
        }
    }
}
