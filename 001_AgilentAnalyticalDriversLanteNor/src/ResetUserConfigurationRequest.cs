namespace Agilent.Analytical.Drivers.LanteNor {
    using System.Diagnostics;
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ResetUserConfigurationRequest {
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
        public string RequestHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ResetUserConfigurationRequest", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public object ResetUserConfigurationRequest1;
        
        public ResetUserConfigurationRequest() {
        }
        
        public ResetUserConfigurationRequest(string RequestHeader, object ResetUserConfigurationRequest1) {
            this.RequestHeader = RequestHeader;
            this.ResetUserConfigurationRequest1 = ResetUserConfigurationRequest1;
        }
    }
}
