using System;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;

namespace Agilent.Analytical.Drivers.LanteNor
{
    /// <summary>
    /// Receives the events an instrument pushes to this client. It hosts the LanteNorEvent
    /// contract, implemented by EventContractHandler, at LocalUri: an http address on this
    /// machine's interface toward the instrument, on a free port, with the connection's Guid in
    /// the path. The instrument is told LocalUri through SubscribeToEvents.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, IncludeExceptionDetailInFaults = true)]
    public class EventReceiver : EventContractHandler, IDisposable
    {
        private readonly Uri m_localUri;
        private ServiceHost m_host;

        /// <param name="instrumentUri">Address of the instrument that sends the events.</param>
        /// <param name="guid">Identifies the receiver; it names the path of LocalUri.</param>
        public EventReceiver(Uri instrumentUri, Guid guid)
        {
            UriBuilder local = new UriBuilder(Uri.UriSchemeHttp, LocalAddressToward(instrumentUri).ToString(), FreePort(), "LanteNorEvent/" + guid.ToString("N"));
            m_localUri = local.Uri;
        }

        /// <summary>
        /// The address the instrument sends events to.
        /// </summary>
        public Uri LocalUri
        {
            get { return m_localUri; }
        }

        /// <summary>
        /// Starts listening at LocalUri.
        /// </summary>
        public void Start()
        {
            if (m_host != null)
                return;
            ServiceHost host = new ServiceHost(this, m_localUri);
            host.AddServiceEndpoint(typeof(LanteNorEvent), new LanteNorBinding(), m_localUri);
            host.Open();
            m_host = host;
        }

        /// <summary>
        /// Stops listening; events sent afterwards are lost.
        /// </summary>
        public void Stop()
        {
            ServiceHost host = m_host;
            m_host = null;
            if (host == null)
                return;
            try
            {
                host.Close(TimeSpan.FromSeconds(1.0));
            }
            catch (Exception)
            {
                host.Abort();
            }
        }

        public void Dispose()
        {
            Stop();
        }

        /// <summary>
        /// The address of this machine's interface that the instrument is reached through.
        /// </summary>
        private static IPAddress LocalAddressToward(Uri instrumentUri)
        {
            if (instrumentUri.IsLoopback)
                return IPAddress.Loopback;
            IPAddress[] addresses = Dns.GetHostAddresses(instrumentUri.DnsSafeHost);
            using (Socket probe = new Socket(addresses[0].AddressFamily, SocketType.Dgram, ProtocolType.Udp))
            {
                // Connecting a datagram socket sends nothing; it only picks the route.
                probe.Connect(addresses[0], instrumentUri.Port);
                return ((IPEndPoint)probe.LocalEndPoint).Address;
            }
        }

        private static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Any, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
