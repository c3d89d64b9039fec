using System.CodeDom.Compiler;
using System.Diagnostics;
using System.ServiceModel;
using System.Xml.Serialization;

namespace Agilent.Analytical.Drivers.LanteNor
{
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped = false)]
    public class GetStatusRequest
    {

        [System.ServiceModel.MessageHeaderAttribute(Namespace = "http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
        public string RequestHeader;

        [System.ServiceModel.MessageBodyMemberAttribute(Name = "GetStatusRequest", Namespace = "http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order = 0)]
        public object GetStatusRequest1;

        public GetStatusRequest()
        {
        }

        public GetStatusRequest(string RequestHeader, object GetStatusRequest1)
        {
            this.RequestHeader = RequestHeader;
            this.GetStatusRequest1 = GetStatusRequest1;
        }
    }
}
