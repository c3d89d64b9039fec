/*
 * Builds a plain-HTTP SOAP binding for LanteNor with no security, UTF-8 text messages, buffered
 * transfer, no proxy and 2 MiB message limits.
 */
using System;
using System.ServiceModel;
using System.Text;

namespace Agilent.Analytical.Drivers.LanteNor
{
    public class LanteNorBinding : BasicHttpBinding
    {
    #region constructor
        public LanteNorBinding() : base(BasicHttpSecurityMode.None)
        {
            AllowCookies = false;
            BypassProxyOnLocal = true;
            CloseTimeout = TimeSpan.FromMinutes(1);
            HostNameComparisonMode = HostNameComparisonMode.StrongWildcard;
            MessageEncoding = System.ServiceModel.WSMessageEncoding.Text;
            Name = "LanteNor";
            Namespace = "http://www.vendor.example/schemas/Analytical/Instrument/LanteNor/v1";
            OpenTimeout = TimeSpan.FromMinutes(1);
            ProxyAddress = null;
            ReceiveTimeout = TimeSpan.FromMinutes(10);
            SendTimeout = TimeSpan.FromMinutes(1);
            TextEncoding = Encoding.UTF8;
            TransferMode = TransferMode.Buffered;
            UseDefaultWebProxy = false;
            // The 16 MiB buffer pool is eight times the 2 MiB per-message limit.
            MaxBufferPoolSize = 16777216;
            // Buffered transfer requires MaxBufferSize to equal MaxReceivedMessageSize, both
            // 2097152 bytes here, so change them together.
            MaxBufferSize = 2097152;
            MaxReceivedMessageSize = 2097152;
        }
        #endregion
    }
}
