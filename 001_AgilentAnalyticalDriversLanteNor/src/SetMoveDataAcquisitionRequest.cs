namespace Agilent.Analytical.Drivers.LanteNor {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SetMoveDataAcquisitionRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
        public string RequestHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetMoveDataAcquisitionRequest", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public SetMoveDataAcquisitionRequestArgs SetMoveDataAcquisitionRequest1;
        
        public SetMoveDataAcquisitionRequest() {
        }
        
        public SetMoveDataAcquisitionRequest(string RequestHeader, SetMoveDataAcquisitionRequestArgs SetMoveDataAcquisitionRequest1) {
            this.RequestHeader = RequestHeader;
            this.SetMoveDataAcquisitionRequest1 = SetMoveDataAcquisitionRequest1;
        }
    }
}
