namespace Agilent.Analytical.Drivers.LanteNor {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SetDisplayModeRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
        public string RequestHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetDisplayModeRequest", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public DisplayMode SetDisplayModeRequest1;
        
        public SetDisplayModeRequest() {
        }
        
        public SetDisplayModeRequest(string RequestHeader, DisplayMode SetDisplayModeRequest1) {
            this.RequestHeader = RequestHeader;
            this.SetDisplayModeRequest1 = SetDisplayModeRequest1;
        }
    }
}
