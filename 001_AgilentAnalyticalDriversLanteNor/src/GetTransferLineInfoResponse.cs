using System.CodeDom.Compiler;
using System.Diagnostics;
using System.ServiceModel;
using System.Xml.Serialization;

namespace Agilent.Analytical.Drivers.LanteNor
{
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped = false)]
    public class GetTransferLineInfoResponse
    {

        [System.ServiceModel.MessageBodyMemberAttribute(Name = "GetTransferLineInfoResponse", Namespace = "http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order = 0)]
        public TransferLineInfo GetTransferLineInfoResponse1;

        public GetTransferLineInfoResponse()
        {
        }

        public GetTransferLineInfoResponse(TransferLineInfo GetTransferLineInfoResponse1)
        {
            this.GetTransferLineInfoResponse1 = GetTransferLineInfoResponse1;
        }
    }
}
