using System.CodeDom.Compiler;
using System.Diagnostics;
using System.ServiceModel;
using System.Xml.Serialization;

namespace Agilent.Analytical.Drivers.LanteNor
{
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped = false)]
    public class GetVialLeakTestStatusRequest
    {

        [System.ServiceModel.MessageHeaderAttribute(Namespace = "http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
        public string RequestHeader;

        [System.ServiceModel.MessageBodyMemberAttribute(Name = "GetVialLeakTestStatusRequest", Namespace = "http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order = 0)]
        public object GetVialLeakTestStatusRequest1;

        public GetVialLeakTestStatusRequest()
        {
        }

        public GetVialLeakTestStatusRequest(string RequestHeader, object GetVialLeakTestStatusRequest1)
        {
            this.RequestHeader = RequestHeader;
            this.GetVialLeakTestStatusRequest1 = GetVialLeakTestStatusRequest1;
        }
    }
}
