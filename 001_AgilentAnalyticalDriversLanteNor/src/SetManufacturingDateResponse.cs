namespace Agilent.Analytical.Drivers.LanteNor {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SetManufacturingDateResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetManufacturingDateResponse", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public object SetManufacturingDateResponse1;
        
        public SetManufacturingDateResponse() {
        }
        
        public SetManufacturingDateResponse(object SetManufacturingDateResponse1) {
            this.SetManufacturingDateResponse1 = SetManufacturingDateResponse1;
        }
    }
}
