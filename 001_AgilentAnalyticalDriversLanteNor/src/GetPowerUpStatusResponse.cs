namespace Agilent.Analytical.Drivers.LanteNor {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetPowerUpStatusResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetPowerUpStatusResponse", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public PowerUpStatus GetPowerUpStatusResponse1;
        
        public GetPowerUpStatusResponse() {
        }
        
        public GetPowerUpStatusResponse(PowerUpStatus GetPowerUpStatusResponse1) {
            this.GetPowerUpStatusResponse1 = GetPowerUpStatusResponse1;
        }
    }
}
