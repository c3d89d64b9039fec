namespace Agilent.Analytical.Drivers.LanteNor {
    using System.Diagnostics;
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class PassThroughCommandResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="PassThroughCommandResponse", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public Agilent.Analytical.Drivers.LanteNor.PassThroughCommandResponseArgs PassThroughCommandResponse1;
        
        public PassThroughCommandResponse() {
        }
        
        public PassThroughCommandResponse(Agilent.Analytical.Drivers.LanteNor.PassThroughCommandResponseArgs PassThroughCommandResponse1) {
            this.PassThroughCommandResponse1 = PassThroughCommandResponse1;
        }
    }
}
