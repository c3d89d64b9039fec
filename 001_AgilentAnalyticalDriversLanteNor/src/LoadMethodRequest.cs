namespace Agilent.Analytical.Drivers.LanteNor {
    using System.Diagnostics;
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class LoadMethodRequest {
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
        public string RequestHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="LoadMethodRequest", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public Agilent.Analytical.Drivers.LanteNor.StorageObjectSelector LoadMethodRequest1;
        
        public LoadMethodRequest() {
        }
        
        public LoadMethodRequest(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.StorageObjectSelector LoadMethodRequest1) {
            this.RequestHeader = RequestHeader;
            this.LoadMethodRequest1 = LoadMethodRequest1;
        }
    }
}
