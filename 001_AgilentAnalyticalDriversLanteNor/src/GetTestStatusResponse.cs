using System.CodeDom.Compiler;
using System.Diagnostics;
using System.ServiceModel;
using System.Xml.Serialization;

namespace Agilent.Analytical.Drivers.LanteNor
{
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped = false)]
    public class GetTestStatusResponse
    {

        [System.ServiceModel.MessageBodyMemberAttribute(Name = "GetTestStatusResponse", Namespace = "http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order = 0)]
        public TestStatus GetTestStatusResponse1;

        public GetTestStatusResponse()
        {
        }

        public GetTestStatusResponse(TestStatus GetTestStatusResponse1)
        {
            this.GetTestStatusResponse1 = GetTestStatusResponse1;
        }
    }
}
