using System.CodeDom.Compiler;
using System.Diagnostics;
using System.ServiceModel;
using System.Xml.Serialization;

namespace Agilent.Analytical.Drivers.LanteNor
{
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped = false)]
    public class GetZoneTemperatureResponse
    {

        [System.ServiceModel.MessageBodyMemberAttribute(Name = "GetZoneTemperatureResponse", Namespace = "http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order = 0)]
        public ZoneTemperatureValue GetZoneTemperatureResponse1;

        public GetZoneTemperatureResponse()
        {
        }

        public GetZoneTemperatureResponse(ZoneTemperatureValue GetZoneTemperatureResponse1)
        {
            this.GetZoneTemperatureResponse1 = GetZoneTemperatureResponse1;
        }
    }
}
