using System.CodeDom.Compiler;
using System.Diagnostics;
using System.ServiceModel;
using System.Xml.Serialization;

namespace Agilent.Analytical.Drivers.LanteNor
{
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped = false)]
    public class GetUserConfigurationResponse
    {

        [System.ServiceModel.MessageBodyMemberAttribute(Name = "GetUserConfigurationResponse", Namespace = "http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order = 0)]
        public GetUserConfigurationResponseArgs GetUserConfigurationResponse1;

        public GetUserConfigurationResponse()
        {
        }

        public GetUserConfigurationResponse(GetUserConfigurationResponseArgs GetUserConfigurationResponse1)
        {
            this.GetUserConfigurationResponse1 = GetUserConfigurationResponse1;
        }
    }
}
