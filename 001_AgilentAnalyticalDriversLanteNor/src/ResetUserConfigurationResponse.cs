namespace Agilent.Analytical.Drivers.LanteNor {
    using System.Diagnostics;
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ResetUserConfigurationResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ResetUserConfigurationResponse", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public object ResetUserConfigurationResponse1;
        
        public ResetUserConfigurationResponse() {
        }
        
        public ResetUserConfigurationResponse(object ResetUserConfigurationResponse1) {
            this.ResetUserConfigurationResponse1 = ResetUserConfigurationResponse1;
        }
    }
}
