namespace Agilent.Analytical.Drivers.LanteNor {
    using System.Diagnostics;
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class LoadMethodResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="LoadMethodResponse", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public Agilent.Analytical.Drivers.LanteNor.LoadMethodResponseArgs LoadMethodResponse1;
        
        public LoadMethodResponse() {
        }
        
        public LoadMethodResponse(Agilent.Analytical.Drivers.LanteNor.LoadMethodResponseArgs LoadMethodResponse1) {
            this.LoadMethodResponse1 = LoadMethodResponse1;
        }
    }
}
