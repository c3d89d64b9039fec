namespace Agilent.Analytical.Drivers.LanteNor {
    using System.Diagnostics;
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class PlayKeystrokesResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="PlayKeystrokesResponse", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public object PlayKeystrokesResponse1;
        
        public PlayKeystrokesResponse() {
        }
        
        public PlayKeystrokesResponse(object PlayKeystrokesResponse1) {
            this.PlayKeystrokesResponse1 = PlayKeystrokesResponse1;
        }
    }
}
