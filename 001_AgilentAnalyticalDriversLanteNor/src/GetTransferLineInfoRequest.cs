using System.CodeDom.Compiler;
using System.Diagnostics;
using System.ServiceModel;
using System.Xml.Serialization;

namespace Agilent.Analytical.Drivers.LanteNor
{
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped = false)]
    public class GetTransferLineInfoRequest
    {

        [System.ServiceModel.MessageHeaderAttribute(Namespace = "http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
        public string RequestHeader;

        [System.ServiceModel.MessageBodyMemberAttribute(Name = "GetTransferLineInfoRequest", Namespace = "http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order = 0)]
        public object GetTransferLineInfoRequest1;

        public GetTransferLineInfoRequest()
        {
        }

        public GetTransferLineInfoRequest(string RequestHeader, object GetTransferLineInfoRequest1)
        {
            this.RequestHeader = RequestHeader;
            this.GetTransferLineInfoRequest1 = GetTransferLineInfoRequest1;
        }
    }
}
