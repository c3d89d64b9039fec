namespace Agilent.Analytical.Drivers.LanteNor {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetMaintenanceLogResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetMaintenanceLogResponse", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        [System.Xml.Serialization.XmlArrayItemAttribute("Item", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=false)]
        public MaintenanceLogEntry[] GetMaintenanceLogResponse1;
        
        public GetMaintenanceLogResponse() {
        }
        
        public GetMaintenanceLogResponse(MaintenanceLogEntry[] GetMaintenanceLogResponse1) {
            this.GetMaintenanceLogResponse1 = GetMaintenanceLogResponse1;
        }
    }
}
