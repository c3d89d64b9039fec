namespace Agilent.Analytical.Drivers.LanteNor {
    using System.Diagnostics;
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ReadBarcodeResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ReadBarcodeResponse", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public Agilent.Analytical.Drivers.LanteNor.ReadBarcodeResponseArgs ReadBarcodeResponse1;
        
        public ReadBarcodeResponse() {
        }
        
        public ReadBarcodeResponse(Agilent.Analytical.Drivers.LanteNor.ReadBarcodeResponseArgs ReadBarcodeResponse1) {
            this.ReadBarcodeResponse1 = ReadBarcodeResponse1;
        }
    }
}
