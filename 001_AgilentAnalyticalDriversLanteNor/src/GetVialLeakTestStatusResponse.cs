using System.CodeDom.Compiler;
using System.Diagnostics;
using System.ServiceModel;
using System.Xml.Serialization;

namespace Agilent.Analytical.Drivers.LanteNor
{
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped = false)]
    public class GetVialLeakTestStatusResponse
    {

        [System.ServiceModel.MessageBodyMemberAttribute(Name = "GetVialLeakTestStatusResponse", Namespace = "http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order = 0)]
        public VialLeakTestStatus GetVialLeakTestStatusResponse1;

        public GetVialLeakTestStatusResponse()
        {
        }

        public GetVialLeakTestStatusResponse(VialLeakTestStatus GetVialLeakTestStatusResponse1)
        {
            this.GetVialLeakTestStatusResponse1 = GetVialLeakTestStatusResponse1;
        }
    }
}
