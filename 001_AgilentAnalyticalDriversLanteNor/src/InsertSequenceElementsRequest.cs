using System.CodeDom.Compiler;
using System.Diagnostics;
using System.ServiceModel;
using System.Xml.Serialization;

namespace Agilent.Analytical.Drivers.LanteNor
{
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped = false)]
    public class InsertSequenceElementsRequest
    {

        [System.ServiceModel.MessageHeaderAttribute(Namespace = "http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
        public string RequestHeader;

        [System.ServiceModel.MessageBodyMemberAttribute(Name = "InsertSequenceElementsRequest", Namespace = "http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order = 0)]
        public InsertSequenceElementsRequestArgs InsertSequenceElementsRequest1;

        public InsertSequenceElementsRequest()
        {
        }

        public InsertSequenceElementsRequest(string RequestHeader, InsertSequenceElementsRequestArgs InsertSequenceElementsRequest1)
        {
            this.RequestHeader = RequestHeader;
            this.InsertSequenceElementsRequest1 = InsertSequenceElementsRequest1;
        }
    }
}
