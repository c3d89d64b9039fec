namespace Agilent.Analytical.Drivers.LanteNor {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SetManufacturingDateRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
        public string RequestHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetManufacturingDateRequest", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public System.DateTime SetManufacturingDateRequest1;
        
        public SetManufacturingDateRequest() {
        }
        
        public SetManufacturingDateRequest(string RequestHeader, System.DateTime SetManufacturingDateRequest1) {
            this.RequestHeader = RequestHeader;
            this.SetManufacturingDateRequest1 = SetManufacturingDateRequest1;
        }
    }
}
