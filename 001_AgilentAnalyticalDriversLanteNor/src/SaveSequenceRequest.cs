namespace Agilent.Analytical.Drivers.LanteNor {
    using System.Diagnostics;
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SaveSequenceRequest {
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
        public string RequestHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SaveSequenceRequest", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public Agilent.Analytical.Drivers.LanteNor.StorageObjectSelector SaveSequenceRequest1;
        
        public SaveSequenceRequest() {
        }
        
        public SaveSequenceRequest(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.StorageObjectSelector SaveSequenceRequest1) {
            this.RequestHeader = RequestHeader;
            this.SaveSequenceRequest1 = SaveSequenceRequest1;
        }
    }
}
