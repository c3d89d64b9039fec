namespace Agilent.Analytical.Drivers.LanteNor {
    using System.Diagnostics;
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class RemoveSequenceElementsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="RemoveSequenceElementsResponse", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public Agilent.Analytical.Drivers.LanteNor.RemoveSequenceElementsResponseArgs RemoveSequenceElementsResponse1;
        
        public RemoveSequenceElementsResponse() {
        }
        
        public RemoveSequenceElementsResponse(Agilent.Analytical.Drivers.LanteNor.RemoveSequenceElementsResponseArgs RemoveSequenceElementsResponse1) {
            this.RemoveSequenceElementsResponse1 = RemoveSequenceElementsResponse1;
        }
    }
}
