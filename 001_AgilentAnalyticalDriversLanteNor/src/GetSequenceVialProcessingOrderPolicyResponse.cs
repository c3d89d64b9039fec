using System.CodeDom.Compiler;
using System.Diagnostics;
using System.ServiceModel;
using System.Xml.Serialization;

namespace Agilent.Analytical.Drivers.LanteNor
{
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped = false)]
    public class GetSequenceVialProcessingOrderPolicyResponse
    {

        [System.ServiceModel.MessageBodyMemberAttribute(Name = "GetSequenceVialProcessingOrderPolicyResponse", Namespace = "http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order = 0)]
        public VialProcessingOrderPolicySelector GetSequenceVialProcessingOrderPolicyResponse1;

        public GetSequenceVialProcessingOrderPolicyResponse()
        {
        }

        public GetSequenceVialProcessingOrderPolicyResponse(VialProcessingOrderPolicySelector GetSequenceVialProcessingOrderPolicyResponse1)
        {
            this.GetSequenceVialProcessingOrderPolicyResponse1 = GetSequenceVialProcessingOrderPolicyResponse1;
        }
    }
}
