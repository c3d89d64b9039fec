namespace Agilent.Analytical.Drivers.LanteNor {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetMaintenanceLogRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
        public string RequestHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetMaintenanceLogRequest", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public object GetMaintenanceLogRequest1;
        
        public GetMaintenanceLogRequest() {
        }
        
        public GetMaintenanceLogRequest(string RequestHeader, object GetMaintenanceLogRequest1) {
            this.RequestHeader = RequestHeader;
            this.GetMaintenanceLogRequest1 = GetMaintenanceLogRequest1;
        }
    }
}
