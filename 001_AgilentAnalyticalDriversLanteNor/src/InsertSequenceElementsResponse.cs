using System.CodeDom.Compiler;
using System.Diagnostics;
using System.ServiceModel;
using System.Xml.Serialization;

namespace Agilent.Analytical.Drivers.LanteNor
{
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped = false)]
    public class InsertSequenceElementsResponse
    {

        [System.ServiceModel.MessageBodyMemberAttribute(Name = "InsertSequenceElementsResponse", Namespace = "http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order = 0)]
        public InsertSequenceElementsResponseArgs InsertSequenceElementsResponse1;

        public InsertSequenceElementsResponse()
        {
        }

        public InsertSequenceElementsResponse(InsertSequenceElementsResponseArgs InsertSequenceElementsResponse1)
        {
            this.InsertSequenceElementsResponse1 = InsertSequenceElementsResponse1;
        }
    }
}
