namespace Agilent.Analytical.Drivers.LanteNor {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SetMoveDataAcquisitionResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetMoveDataAcquisitionResponse", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public object SetMoveDataAcquisitionResponse1;
        
        public SetMoveDataAcquisitionResponse() {
        }
        
        public SetMoveDataAcquisitionResponse(object SetMoveDataAcquisitionResponse1) {
            this.SetMoveDataAcquisitionResponse1 = SetMoveDataAcquisitionResponse1;
        }
    }
}
