namespace Agilent.Analytical.Drivers.LanteNor {
    using System.Diagnostics;
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class LoadSequenceResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="LoadSequenceResponse", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public Agilent.Analytical.Drivers.LanteNor.LoadSequenceResponseArgs LoadSequenceResponse1;
        
        public LoadSequenceResponse() {
        }
        
        public LoadSequenceResponse(Agilent.Analytical.Drivers.LanteNor.LoadSequenceResponseArgs LoadSequenceResponse1) {
            this.LoadSequenceResponse1 = LoadSequenceResponse1;
        }
    }
}
