using System.CodeDom.Compiler;
using System.Diagnostics;
using System.ServiceModel;
using System.Xml.Serialization;

namespace Agilent.Analytical.Drivers.LanteNor
{
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped = false)]
    public class GetZoneTemperatureRequest
    {

        [System.ServiceModel.MessageHeaderAttribute(Namespace = "http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
        public string RequestHeader;

        [System.ServiceModel.MessageBodyMemberAttribute(Name = "GetZoneTemperatureRequest", Namespace = "http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order = 0)]
        public uint GetZoneTemperatureRequest1;

        public GetZoneTemperatureRequest()
        {
        }

        public GetZoneTemperatureRequest(string RequestHeader, uint GetZoneTemperatureRequest1)
        {
            this.RequestHeader = RequestHeader;
            this.GetZoneTemperatureRequest1 = GetZoneTemperatureRequest1;
        }
    }
}
