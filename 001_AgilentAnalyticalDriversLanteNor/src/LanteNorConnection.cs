using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.ServiceModel;
using System.Net;
using System.Security.AccessControl;
using System.ServiceModel.Channels;
using System.IO;
using System.Windows.Forms;
using System.Threading;
using System.Collections;
using Agilent.Analytical.Drivers;
using Agilent.Analytical.Drivers.LanteNor;

namespace Agilent.Analytical.Drivers.LanteNor
{
    /// <summary>
    /// A Connection is the WebService client's interface to the gas chromatograph and it's auto-sampler counterpart.
    /// It manages the protocol communications between the client and the instrument.  Ethernet along with HTTPS are
    /// the underlinning transport/transfer protocols.  The ProtocolVersion 2 WSDL has functionally complete coverage
    /// of the commands and data/event reporting availble in the GCS.
    /// </summary>
    public class LanteNorConnection:LanteNorConnectionEvents, IDisposable
    {

        private LanteNorClient m_client = null;
		private string m_requestHeader = null;
		private string m_lastValidOwnerLicenseKey = null;
		private string m_ownerName = null;
        private EventReceiver m_eventReceiver = null;
        private Uri m_eventReceiverUri = null;
        private InstrumentUriBase m_targetUri = null;
        private string m_serviceMetadataXML = null;
        private ServiceMetadata m_serviceMetadata;

        // For internal use
        private LicenseRequestArgs m_licenseRequestArgs = new LicenseRequestArgs();

        /// <summary>
        /// This flag pairs Connected and Disconnected notifications, so each transition is raised
        /// once no matter how many paths report it.
        /// </summary>
        private bool m_connected = false; // synchronizes connect/disconnect notifications

        /// <summary>
        /// This is one identifier per connection object. Every event receiver this connection
        /// creates, including those after Reconnect, is given the same Guid.
        /// </summary>
        private System.Guid m_eventReceiverGuid = System.Guid.NewGuid();

        /// <summary>
        /// The event receiver used by this connection.
        /// </summary>
        public EventReceiver ConnectionEventReceiver
        {
            get { return m_eventReceiver; }
        }

        /// <summary>
        /// A utility name for diagnostic pruposes, licensing, notices, and registration with the instrument.
        /// </summary>
        public static string ClientName
        {
            get
            {
                // Example: "user [4120 (App)] @ HOST". Both the process id and the machine make
                // the name distinct per running process. The crossed-wires checks compare against
                // this value.
                return System.Environment.UserName + " [" + System.Diagnostics.Process.GetCurrentProcess().Id.ToString() + " (" + System.Diagnostics.Process.GetCurrentProcess().ProcessName + ")] @ " + System.Environment.MachineName;
            }
        }

        /// <summary>
        /// Initialize the connection with the utility parameters required, but otherwise make no connection attempt.
        /// </summary>
        public LanteNorConnection()
        {
            // Defaults are a 120 second USER license, no owner challenge, and a synchronous
            // request. The other constructors overwrite only the fields they take.
            m_licenseRequestArgs.Challenge = false;
            m_licenseRequestArgs.Duration = 120;
            m_licenseRequestArgs.PrivilegeLevel = PrivilegeLevel.USER;
            m_licenseRequestArgs.RequestorName = ClientName;
            m_licenseRequestArgs.Synchronous = true;
        }

        /// <summary>
        /// Connect and acquire a USER license with standard options.
        /// </summary>
        /// <param name="instrumentURI">URI of the instrument</param>
        public LanteNorConnection(InstrumentUriBase instrumentURI)
            : this()
        {
            // Open only records the URI. The first property or method that touches Client or
            // LicenseKey performs the actual connect and license request.
            Open(instrumentURI);
        }

        /// <summary>
        /// Connect and acquire a license with standard options at the specified privilege level.
        /// </summary>
        /// <param name="instrumentURI">URI of the instrument</param>
        /// <param name="privilegeLevel">Requested license privilege level.</param>
        public LanteNorConnection(InstrumentUriBase instrumentURI, PrivilegeLevel privilegeLevel)
            : this()
        {
            m_licenseRequestArgs.PrivilegeLevel = privilegeLevel;
            Open(instrumentURI);
        }

        /// <summary>
        /// Connect and acquire a license with standard options at the specified privilege level with duration.
        /// </summary>
        /// <param name="instrumentURI">URI of the instrument</param>
        /// <param name="privilegeLevel">Requested license privilege level.</param>
        /// <param name="duration">How long to maintain this connection</param>
        public LanteNorConnection(InstrumentUriBase instrumentURI, PrivilegeLevel privilegeLevel, TimeSpan duration)
            : this()
        {
            // TotalSeconds is truncated toward zero by the uint cast; 90.7 s becomes 90. A
            // negative TimeSpan is outside the uint range and gives no meaningful duration.
            m_licenseRequestArgs.Duration = (uint)duration.TotalSeconds;
            m_licenseRequestArgs.PrivilegeLevel = privilegeLevel;
            Open(instrumentURI);
        }

        /// <summary>
        /// Connect and acquire a license with standard options at the specified privilege level with duration.
        /// </summary>
        /// <param name="instrumentURI">URI of the instrument</param>
        /// <param name="privilegeLevel">Requested license privilege level.</param>
        /// <param name="duration">How long to maintain this connection</param>
        /// <param name="challenge">Whether to challenge owner</param>
        public LanteNorConnection(InstrumentUriBase instrumentURI, PrivilegeLevel privilegeLevel, TimeSpan duration, bool challenge)
            : this()
        {
            m_licenseRequestArgs.Duration = (uint)duration.TotalSeconds;
            m_licenseRequestArgs.PrivilegeLevel = privilegeLevel;
            m_licenseRequestArgs.Challenge = challenge;
            Open(instrumentURI);
        }

        /// <summary>
        /// Connect and acquire a license via the specified protocol with advanced options.
        /// </summary>
        /// <param name="instrumentURI">URI of the instrument</param>
		/// <param name="lrArgs">Object contatining requested license arguments</param>
        public LanteNorConnection(InstrumentUriBase instrumentURI, LicenseRequestArgs lrArgs)
            :this()
        {
			// The fields are copied individually, so later changes to lrArgs by the caller do not
			// affect this connection.
			m_licenseRequestArgs.Challenge = lrArgs.Challenge;
			m_licenseRequestArgs.Duration = lrArgs.Duration;
			m_licenseRequestArgs.PrivilegeLevel = lrArgs.PrivilegeLevel;
			m_licenseRequestArgs.RequestorName = lrArgs.RequestorName;
			m_licenseRequestArgs.Synchronous = lrArgs.Synchronous;

            Open(instrumentURI);
        }

        /// <summary>
        /// Acquire a license if necessary by communicating with the instrument,
		/// using cached login options.
        /// </summary>
        private void Connect()
        {
            // Order matters. The channel is created and opened first, then the event receiver, and
            // only then the license request, which needs the open channel.
            if (m_client == null)
            {
				m_client = new LanteNorClient(new LanteNorBinding(), new System.ServiceModel.EndpointAddress(this.m_targetUri.Uri));
                m_client.Open();
                // If the channel starts closing underneath the connection, Client_Closing reports
                // the disconnect and closes everything.
                m_client.InnerChannel.Closing += new EventHandler(Client_Closing);
            }
            if (m_client != null && m_eventReceiver == null)
            {
                try
                {
                    // Failure to create or start the event receiver is not fatal. The connection
                    // still works for commands, but no instrument events arrive.
                    m_eventReceiver = new EventReceiver(m_targetUri.Uri, m_eventReceiverGuid);
                }
                catch (Exception)
                {
                    m_eventReceiver = null;
                }
                if (m_eventReceiver != null) // attempt to start the event receiver
                {
                    try
                    {
                        m_eventReceiver.Start();
                    }
                    catch (Exception)
                    {
                        // m_eventReceiverUri is then never assigned, so it keeps its earlier
                        // value, which is null on first use. The Subscribe/Unsubscribe methods
                        // read EventReceiverUri.ToString() and would throw.
                        m_eventReceiver = null;
                    }
                    if (m_eventReceiver != null) // set up event handlers
                    {
                        m_eventReceiverUri = m_eventReceiver.LocalUri;
                        m_eventReceiver.ActiveScheduleChangeEvent += new EventHandler<LanteNorConnectionEventArgs<ActiveScheduleChangeEventArgs>>(OnActiveScheduleChangeEvent);
                        m_eventReceiver.AsynchronousErrorEvent += new EventHandler<LanteNorConnectionEventArgs<AsynchronousErrorEventArgs>>(OnAsynchronousErrorEvent);
                        m_eventReceiver.AsynchronousTraceEvent += new EventHandler<LanteNorConnectionEventArgs<AsynchronousTraceEventArgs>>(OnAsynchronousTraceEvent);
                        m_eventReceiver.BarcodeErrorEvent += new EventHandler<LanteNorConnectionEventArgs<BarcodeErrorEventArgs>>(OnBarcodeErrorEvent);
                        m_eventReceiver.BarcodeMismatchEvent += new EventHandler<LanteNorConnectionEventArgs<BarcodeMismatchEventArgs>>(OnBarcodeMismatchEvent);
                        m_eventReceiver.BarcodeReadEvent += new EventHandler<LanteNorConnectionEventArgs<BarcodeReadEventArgs>>(OnBarcodeReadEvent);
                        m_eventReceiver.ChallengeLicenseEvent += new EventHandler<LanteNorConnectionEventArgs<ChallengeLicenseEventArgs>>(OnChallengeLicenseEvent);
                        m_eventReceiver.ConfigurationChangeEvent += new EventHandler<LanteNorConnectionEventArgs<ConfigurationChangeEventArgs>>(OnConfigurationChangeEvent);
                        m_eventReceiver.DisplayChangeEvent += new EventHandler<LanteNorConnectionEventArgs<DisplayChangeEventArgs>>(OnDisplayChangeEvent);
                        m_eventReceiver.EndTestEvent += new EventHandler<LanteNorConnectionEventArgs<EndTestEventArgs>>(OnEndTestEvent);
                        m_eventReceiver.IDChangeEvent += new EventHandler<LanteNorConnectionEventArgs<IDChangeEventArgs>>(OnIDChangeEvent);
                        m_eventReceiver.KeyPressEvent += new EventHandler<LanteNorConnectionEventArgs<KeyPressEventArgs>>(OnKeyPressEvent);
                        m_eventReceiver.VialLeakTestStatusChangeEvent += new EventHandler<LanteNorConnectionEventArgs<VialLeakTestStatusChangeEventArgs>>(OnVialLeakTestStatusChangeEvent);
                        m_eventReceiver.MethodChangeEvent += new EventHandler<LanteNorConnectionEventArgs<MethodChangeEventArgs>>(OnMethodChangeEvent);
                        m_eventReceiver.MethodNameChangeEvent += new EventHandler<LanteNorConnectionEventArgs<MethodNameChangeEventArgs>>(OnMethodNameChangeEvent);
                        m_eventReceiver.MoveDataEvent += new EventHandler<LanteNorConnectionEventArgs<MoveDataEventArgs>>(OnMoveDataEvent);
                        m_eventReceiver.OvenTestEvent += new EventHandler<LanteNorConnectionEventArgs<OvenTestEventArgs>>(OnOvenTestEvent);
                        m_eventReceiver.PneumaticsTestEvent += new EventHandler<LanteNorConnectionEventArgs<PneumaticTestResultEventArgs>>(OnPneumaticsTestEvent);
                        m_eventReceiver.RackInsertEvent += new EventHandler<LanteNorConnectionEventArgs<RackInsertEventArgs>>(OnRackInsertEvent);
                        m_eventReceiver.RackRemoveEvent += new EventHandler<LanteNorConnectionEventArgs<RackRemoveEventArgs>>(OnRackRemoveEvent);
                        m_eventReceiver.ReleaseLicenseEvent += new EventHandler<LanteNorConnectionEventArgs<ReleaseLicenseEventArgs>>(OnReleaseLicenseEvent);
                        m_eventReceiver.SampleStatusChangeEvent += new EventHandler<LanteNorConnectionEventArgs<SampleStatusChangeEventArgs>>(OnSampleStatusChangeEvent);
                        m_eventReceiver.SequenceChangeEvent += new EventHandler<LanteNorConnectionEventArgs<SequenceChangeEventArgs>>(OnSequenceChangeEvent);
                        m_eventReceiver.SequencePauseEvent += new EventHandler<LanteNorConnectionEventArgs<EventArgs>>(OnSequencePauseEvent);
                        m_eventReceiver.SequenceResumeEvent += new EventHandler<LanteNorConnectionEventArgs<EventArgs>>(OnSequenceResumeEvent);
                        m_eventReceiver.SequenceStartEvent += new EventHandler<LanteNorConnectionEventArgs<EventArgs>>(OnSequenceStartEvent);
                        m_eventReceiver.SequenceStopEvent += new EventHandler<LanteNorConnectionEventArgs<SequenceStopEventArgs>>(OnSequenceStopEvent);
                        m_eventReceiver.SetClockDateTimeEvent += new EventHandler<LanteNorConnectionEventArgs<SetClockDateTimeEventArgs>>(OnSetClockDateTimeEvent);
                        m_eventReceiver.StartTestEvent += new EventHandler<LanteNorConnectionEventArgs<StartTestEventArgs>>(OnStartTestEvent);
                        m_eventReceiver.StatusChangeEvent += new EventHandler<LanteNorConnectionEventArgs<StatusChangeEventArgs>>(OnStatusChangeEvent);
                        m_eventReceiver.TestEvent += new EventHandler<LanteNorConnectionEventArgs<TestEventArgs>>(OnTestEvent);
                        m_eventReceiver.TestZoneEvent += new EventHandler<LanteNorConnectionEventArgs<ZoneTestResultEventArgs>>(OnTestZoneEvent);
                        m_eventReceiver.TickEvent += new EventHandler<LanteNorConnectionEventArgs<EventArgs>>(OnTickEvent);
                        m_eventReceiver.VialDelayEvent += new EventHandler<LanteNorConnectionEventArgs<VialDelayEventArgs>>(OnVialDelayEvent);
                        m_eventReceiver.VialNotFoundEvent += new EventHandler<LanteNorConnectionEventArgs<VialNotFoundEventArgs>>(OnVialNotFoundEvent);
                        m_eventReceiver.VialProcessEvent += new EventHandler<LanteNorConnectionEventArgs<
                            VialProcessEventArgs>>(OnVialProcessEvent);
                        m_eventReceiver.VialSkippedEvent += new EventHandler<LanteNorConnectionEventArgs<VialSkippedEventArgs>>(OnVialSkippedEvent);
                        m_eventReceiver.VialTransferEvent += new EventHandler<LanteNorConnectionEventArgs<VialTransferEventArgs>>(OnVialTransferEvent);
                        m_eventReceiver.ParameterIncrementedEvent += new EventHandler<LanteNorConnectionEventArgs<ParameterIncrementedEventArgs>>(OnParameterIncrementedEvent);
                        m_eventReceiver.SleepWakeEvent += new EventHandler<LanteNorConnectionEventArgs<SleepWakeEventArgs>>(OnSleepWakeEvent);
                    } // end if (m_eventReceiver != null) // set up event handlers
                }
            }
            // A license is requested only when none is held and the privilege level is not NONE.
            // With NONE the connection opens the channel and event receiver but never logs in.
            // HandleConnected is not raised in that case.
            if (m_client != null && string.IsNullOrEmpty(m_requestHeader) && (m_licenseRequestArgs.PrivilegeLevel != PrivilegeLevel.NONE) )
            {
				// OWNER LICENSE - Goal is to secure an OWNER license if one is available.
				//               - If an OWNER is not available, then secure a USER license automatically.
				//               - We CANNOT ask for OWNER, as that would trigger an exception - a timeout - if someone else had the OWNER license.
				//               - We don't want to steal an OWNER session, even if we are Ownership=true, if another client already has ownership.
				// HOWEVER:      - we also want to keep our cached header request for ownership if the OWNER license slot becomes available.   
				// NOTE: 
				//        OWNER license requests are made in one of two places.
				//		  1) At connection instantiation - if the requestArgs are not null with OWNER priv level. This is done within Connect() after open.
				//		  2) Through the RequestOwnership method. - This replicates step 1 after the connection has been instantiated
				//		  In either case, the OWNER priv level is requested in a very specific manner as documented in the ProtocolVersion 2 WSDL Guide
				//		  If the request failes, the ownership information is accessible from the RequestLicenseResponse argument.
                RequestLicenseResponse resp = m_client.RequestLicense(string.Empty, m_licenseRequestArgs);
                // An empty LicenseKey means the request was refused.
                if (string.IsNullOrEmpty(resp.LicenseKey))
                {
                    // ClientName combines user, process id, process name and machine. A match
                    // means the owner slot is held by this very process, for example after the
                    // local header was cleared. The last owner key is reused instead of failing.
                    if (ClientName == resp.OwnerName) // ack!! (crossed wires)
                    {
						m_licenseRequestArgs.PrivilegeLevel = PrivilegeLevel.OWNER;
						// If this process never obtained an owner key, m_lastValidOwnerLicenseKey
						// is still null. The header stays empty, and the next Client or LicenseKey
						// access tries Connect again.
						m_requestHeader = m_lastValidOwnerLicenseKey;
					}
					else 
						throw new LicenseUnavailableException();
                }
                else
                {
				    // Every granted key is also remembered as the last valid owner key so the
				    // crossed-wires branch can reuse it. This happens even when the grant was a
				    // USER license.
				    m_requestHeader = resp.LicenseKey;
				    m_lastValidOwnerLicenseKey = resp.LicenseKey;
                }

				// Set the owner name in any case.
                m_ownerName = resp.OwnerName;

                // This is raised only after a license is obtained. m_connected makes repeated
                // Connect calls report it only once.
                HandleConnected(this, null);
            }
        }

        /// <summary>
        /// Web service client.  Access to this facility automatically recovers
        /// from a failure and reconnects if posible.
        /// </summary>
        private LanteNorClient Client
        {
            get
            {
                // A missing channel or an empty license header triggers Connect. This is how the
                // connection recovers after Close, a timeout, or a lost endpoint.
                if (m_client == null || string.IsNullOrEmpty(m_requestHeader))
                    Connect();
                return m_client;
            }
        }

        /// <summary>
        /// Client is being closed.  Report the disconnect and close out the connection.
        /// </summary>
        /// <param name="sender">message source</param>
        /// <param name="e">code</param>
        private void Client_Closing(object sender, System.EventArgs e)
        {
            // The disconnect is reported before Close so subscribers hear of it even though Close
            // itself raises nothing.
            this.HandleDisconnected(this, null);
            Close();
        }

        /// <summary>
        /// Prepare to open a connection to the server. No real communication
        /// takes place as it is normally done on demand.  This routine merely
        /// records the desired server properties.
		/// "Open" means "register/intend-to-communicate".
		/// "Connect" means "Actual session started via login"
        /// </summary>
        /// <param name="instrumentUri">URI describing the location of the server.</param>
        public void Open(InstrumentUriBase instrumentUri)
        {
            // No communication happens here. Changing the URI of an already connected object takes
            // effect only after Close and the next connect.
            m_targetUri = instrumentUri;
        }

        /// <summary>
        /// Discontinue .. close out all communications and free up resources
        /// associated with this client, while notifying remote host that
        /// comm is abo0ut to stop. (pseudo-logoff)
        /// </summary>
        public void Close()
        {
			// Free up the event receiver first.
			if (m_eventReceiver != null)
			{
				m_eventReceiver.ActiveScheduleChangeEvent -= new EventHandler<LanteNorConnectionEventArgs<ActiveScheduleChangeEventArgs>>(OnActiveScheduleChangeEvent);
				m_eventReceiver.AsynchronousErrorEvent -= new EventHandler<LanteNorConnectionEventArgs<AsynchronousErrorEventArgs>>(OnAsynchronousErrorEvent);
				m_eventReceiver.AsynchronousTraceEvent -= new EventHandler<LanteNorConnectionEventArgs<AsynchronousTraceEventArgs>>(OnAsynchronousTraceEvent);
				m_eventReceiver.BarcodeErrorEvent -= new EventHandler<LanteNorConnectionEventArgs<BarcodeErrorEventArgs>>(OnBarcodeErrorEvent);
				m_eventReceiver.BarcodeMismatchEvent -= new EventHandler<LanteNorConnectionEventArgs<BarcodeMismatchEventArgs>>(OnBarcodeMismatchEvent);
				m_eventReceiver.BarcodeReadEvent -= new EventHandler<LanteNorConnectionEventArgs<BarcodeReadEventArgs>>(OnBarcodeReadEvent);
				m_eventReceiver.ChallengeLicenseEvent -= new EventHandler<LanteNorConnectionEventArgs<ChallengeLicenseEventArgs>>(OnChallengeLicenseEvent);
				m_eventReceiver.ConfigurationChangeEvent -= new EventHandler<LanteNorConnectionEventArgs<ConfigurationChangeEventArgs>>(OnConfigurationChangeEvent);
				m_eventReceiver.DisplayChangeEvent -= new EventHandler<LanteNorConnectionEventArgs<DisplayChangeEventArgs>>(OnDisplayChangeEvent);
				m_eventReceiver.EndTestEvent -= new EventHandler<LanteNorConnectionEventArgs<EndTestEventArgs>>(OnEndTestEvent);
				m_eventReceiver.IDChangeEvent -= new EventHandler<LanteNorConnectionEventArgs<IDChangeEventArgs>>(OnIDChangeEvent);
				m_eventReceiver.KeyPressEvent -= new EventHandler<LanteNorConnectionEventArgs<KeyPressEventArgs>>(OnKeyPressEvent);
				m_eventReceiver.VialLeakTestStatusChangeEvent -= new EventHandler<LanteNorConnectionEventArgs<VialLeakTestStatusChangeEventArgs>>(OnVialLeakTestStatusChangeEvent);
				m_eventReceiver.MethodChangeEvent -= new EventHandler<LanteNorConnectionEventArgs<MethodChangeEventArgs>>(OnMethodChangeEvent);
				m_eventReceiver.MethodNameChangeEvent -= new EventHandler<LanteNorConnectionEventArgs<MethodNameChangeEventArgs>>(OnMethodNameChangeEvent);
				m_eventReceiver.MoveDataEvent -= new EventHandler<LanteNorConnectionEventArgs<MoveDataEventArgs>>(OnMoveDataEvent);
				m_eventReceiver.OvenTestEvent -= new EventHandler<LanteNorConnectionEventArgs<OvenTestEventArgs>>(OnOvenTestEvent);
				m_eventReceiver.PneumaticsTestEvent -= new EventHandler<LanteNorConnectionEventArgs<PneumaticTestResultEventArgs>>(OnPneumaticsTestEvent);
				m_eventReceiver.RackInsertEvent -= new EventHandler<LanteNorConnectionEventArgs<RackInsertEventArgs>>(OnRackInsertEvent);
				m_eventReceiver.RackRemoveEvent -= new EventHandler<LanteNorConnectionEventArgs<RackRemoveEventArgs>>(OnRackRemoveEvent);
				m_eventReceiver.ReleaseLicenseEvent -= new EventHandler<LanteNorConnectionEventArgs<ReleaseLicenseEventArgs>>(OnReleaseLicenseEvent);
				m_eventReceiver.SampleStatusChangeEvent -= new EventHandler<LanteNorConnectionEventArgs<SampleStatusChangeEventArgs>>(OnSampleStatusChangeEvent);
				m_eventReceiver.SequenceChangeEvent -= new EventHandler<LanteNorConnectionEventArgs<SequenceChangeEventArgs>>(OnSequenceChangeEvent);
				m_eventReceiver.SequencePauseEvent -= new EventHandler<LanteNorConnectionEventArgs<EventArgs>>(OnSequencePauseEvent);
				m_eventReceiver.SequenceResumeEvent -= new EventHandler<LanteNorConnectionEventArgs<EventArgs>>(OnSequenceResumeEvent);
				m_eventReceiver.SequenceStartEvent -= new EventHandler<LanteNorConnectionEventArgs<EventArgs>>(OnSequenceStartEvent);
				m_eventReceiver.SequenceStopEvent -= new EventHandler<LanteNorConnectionEventArgs<SequenceStopEventArgs>>(OnSequenceStopEvent);
				m_eventReceiver.SetClockDateTimeEvent -= new EventHandler<LanteNorConnectionEventArgs<SetClockDateTimeEventArgs>>(OnSetClockDateTimeEvent);
				m_eventReceiver.StartTestEvent -= new EventHandler<LanteNorConnectionEventArgs<StartTestEventArgs>>(OnStartTestEvent);
				m_eventReceiver.StatusChangeEvent -= new EventHandler<LanteNorConnectionEventArgs<StatusChangeEventArgs>>(OnStatusChangeEvent);
				m_eventReceiver.TestEvent -= new EventHandler<LanteNorConnectionEventArgs<TestEventArgs>>(OnTestEvent);
				m_eventReceiver.TestZoneEvent -= new EventHandler<LanteNorConnectionEventArgs<ZoneTestResultEventArgs>>(OnTestZoneEvent);
				m_eventReceiver.TickEvent -= new EventHandler<LanteNorConnectionEventArgs<EventArgs>>(OnTickEvent);
				m_eventReceiver.VialDelayEvent -= new EventHandler<LanteNorConnectionEventArgs<VialDelayEventArgs>>(OnVialDelayEvent);
				m_eventReceiver.VialNotFoundEvent -= new EventHandler<LanteNorConnectionEventArgs<VialNotFoundEventArgs>>(OnVialNotFoundEvent);
				m_eventReceiver.VialProcessEvent -= new EventHandler<LanteNorConnectionEventArgs<
					VialProcessEventArgs>>(OnVialProcessEvent);
				m_eventReceiver.VialSkippedEvent -= new EventHandler<LanteNorConnectionEventArgs<VialSkippedEventArgs>>(OnVialSkippedEvent);
				m_eventReceiver.VialTransferEvent -= new EventHandler<LanteNorConnectionEventArgs<VialTransferEventArgs>>(OnVialTransferEvent);
				m_eventReceiver.ParameterIncrementedEvent -= new EventHandler<LanteNorConnectionEventArgs<ParameterIncrementedEventArgs>>(OnParameterIncrementedEvent);
				m_eventReceiver.SleepWakeEvent -= new EventHandler<LanteNorConnectionEventArgs<SleepWakeEventArgs>>(OnSleepWakeEvent);

				// Handlers are detached before Stop, so no event raised during shutdown reaches
				// this connection.
				m_eventReceiver.Stop();
                m_eventReceiver.Dispose();
                m_eventReceiver = null;
            }
            if (m_client != null)
            {
                // The operation timeout is shortened to 1 s so that releasing the license on a
                // dead instrument cannot stall Close for the full default timeout.
                OperationTimeout = TimeSpan.FromSeconds(1.0);
                try
                {
                    // The license is released before the channel is dropped, because
                    // ReleaseLicense needs a working channel.
                    ReleaseLicense();
                    // The Closing handler is unhooked before Abort. Otherwise Abort would raise
                    // Client_Closing, which calls Close again.
                    m_client.InnerChannel.Closing -= new EventHandler(Client_Closing);
                    this.CloseTimeout = TimeSpan.FromSeconds(1.0);
                    m_client.Abort();
                }
                catch
                { }
                finally
                {
                    // With m_client null and the header empty, the next access through Client or
                    // LicenseKey builds a fresh channel and license.
                    this.m_client = null;
                    this.m_requestHeader = string.Empty;
                }
            }
        }

        /// <summary>
        /// Close Event Receiver.  Unhooks, stops and disposes of the event receiver.
        /// </summary>
        public void CloseEventReceiver()
        {
            // Free up the event receiver first.
            if (m_eventReceiver != null)
            {
                // This is the same teardown as the start of Close. It leaves the web service
                // client and license untouched, so commands keep working without events.
                m_eventReceiver.ActiveScheduleChangeEvent -= new EventHandler<LanteNorConnectionEventArgs<ActiveScheduleChangeEventArgs>>(OnActiveScheduleChangeEvent);
                m_eventReceiver.AsynchronousErrorEvent -= new EventHandler<LanteNorConnectionEventArgs<AsynchronousErrorEventArgs>>(OnAsynchronousErrorEvent);
                m_eventReceiver.AsynchronousTraceEvent -= new EventHandler<LanteNorConnectionEventArgs<AsynchronousTraceEventArgs>>(OnAsynchronousTraceEvent);
                m_eventReceiver.BarcodeErrorEvent -= new EventHandler<LanteNorConnectionEventArgs<BarcodeErrorEventArgs>>(OnBarcodeErrorEvent);
                m_eventReceiver.BarcodeMismatchEvent -= new EventHandler<LanteNorConnectionEventArgs<BarcodeMismatchEventArgs>>(OnBarcodeMismatchEvent);
                m_eventReceiver.BarcodeReadEvent -= new EventHandler<LanteNorConnectionEventArgs<BarcodeReadEventArgs>>(OnBarcodeReadEvent);
                m_eventReceiver.ChallengeLicenseEvent -= new EventHandler<LanteNorConnectionEventArgs<ChallengeLicenseEventArgs>>(OnChallengeLicenseEvent);
                m_eventReceiver.ConfigurationChangeEvent -= new EventHandler<LanteNorConnectionEventArgs<ConfigurationChangeEventArgs>>(OnConfigurationChangeEvent);
                m_eventReceiver.DisplayChangeEvent -= new EventHandler<LanteNorConnectionEventArgs<DisplayChangeEventArgs>>(OnDisplayChangeEvent);
                m_eventReceiver.EndTestEvent -= new EventHandler<LanteNorConnectionEventArgs<EndTestEventArgs>>(OnEndTestEvent);
                m_eventReceiver.IDChangeEvent -= new EventHandler<LanteNorConnectionEventArgs<IDChangeEventArgs>>(OnIDChangeEvent);
                m_eventReceiver.KeyPressEvent -= new EventHandler<LanteNorConnectionEventArgs<KeyPressEventArgs>>(OnKeyPressEvent);
                m_eventReceiver.VialLeakTestStatusChangeEvent -= new EventHandler<LanteNorConnectionEventArgs<VialLeakTestStatusChangeEventArgs>>(OnVialLeakTestStatusChangeEvent);
                m_eventReceiver.MethodChangeEvent -= new EventHandler<LanteNorConnectionEventArgs<MethodChangeEventArgs>>(OnMethodChangeEvent);
                m_eventReceiver.MethodNameChangeEvent -= new EventHandler<LanteNorConnectionEventArgs<MethodNameChangeEventArgs>>(OnMethodNameChangeEvent);
                m_eventReceiver.MoveDataEvent -= new EventHandler<LanteNorConnectionEventArgs<MoveDataEventArgs>>(OnMoveDataEvent);
                m_eventReceiver.OvenTestEvent -= new EventHandler<LanteNorConnectionEventArgs<OvenTestEventArgs>>(OnOvenTestEvent);
                m_eventReceiver.PneumaticsTestEvent -= new EventHandler<LanteNorConnectionEventArgs<PneumaticTestResultEventArgs>>(OnPneumaticsTestEvent);
                m_eventReceiver.RackInsertEvent -= new EventHandler<LanteNorConnectionEventArgs<RackInsertEventArgs>>(OnRackInsertEvent);
                m_eventReceiver.RackRemoveEvent -= new EventHandler<LanteNorConnectionEventArgs<RackRemoveEventArgs>>(OnRackRemoveEvent);
                m_eventReceiver.ReleaseLicenseEvent -= new EventHandler<LanteNorConnectionEventArgs<ReleaseLicenseEventArgs>>(OnReleaseLicenseEvent);
                m_eventReceiver.SampleStatusChangeEvent -= new EventHandler<LanteNorConnectionEventArgs<SampleStatusChangeEventArgs>>(OnSampleStatusChangeEvent);
                m_eventReceiver.SequenceChangeEvent -= new EventHandler<LanteNorConnectionEventArgs<SequenceChangeEventArgs>>(OnSequenceChangeEvent);
                m_eventReceiver.SequencePauseEvent -= new EventHandler<LanteNorConnectionEventArgs<EventArgs>>(OnSequencePauseEvent);
                m_eventReceiver.SequenceResumeEvent -= new EventHandler<LanteNorConnectionEventArgs<EventArgs>>(OnSequenceResumeEvent);
                m_eventReceiver.SequenceStartEvent -= new EventHandler<LanteNorConnectionEventArgs<EventArgs>>(OnSequenceStartEvent);
                m_eventReceiver.SequenceStopEvent -= new EventHandler<LanteNorConnectionEventArgs<SequenceStopEventArgs>>(OnSequenceStopEvent);
                m_eventReceiver.SetClockDateTimeEvent -= new EventHandler<LanteNorConnectionEventArgs<SetClockDateTimeEventArgs>>(OnSetClockDateTimeEvent);
                m_eventReceiver.StartTestEvent -= new EventHandler<LanteNorConnectionEventArgs<StartTestEventArgs>>(OnStartTestEvent);
                m_eventReceiver.StatusChangeEvent -= new EventHandler<LanteNorConnectionEventArgs<StatusChangeEventArgs>>(OnStatusChangeEvent);
                m_eventReceiver.TestEvent -= new EventHandler<LanteNorConnectionEventArgs<TestEventArgs>>(OnTestEvent);
                m_eventReceiver.TestZoneEvent -= new EventHandler<LanteNorConnectionEventArgs<ZoneTestResultEventArgs>>(OnTestZoneEvent);
                m_eventReceiver.TickEvent -= new EventHandler<LanteNorConnectionEventArgs<EventArgs>>(OnTickEvent);
                m_eventReceiver.VialDelayEvent -= new EventHandler<LanteNorConnectionEventArgs<VialDelayEventArgs>>(OnVialDelayEvent);
                m_eventReceiver.VialNotFoundEvent -= new EventHandler<LanteNorConnectionEventArgs<VialNotFoundEventArgs>>(OnVialNotFoundEvent);
                m_eventReceiver.VialProcessEvent -= new EventHandler<LanteNorConnectionEventArgs<
                    VialProcessEventArgs>>(OnVialProcessEvent);
                m_eventReceiver.VialSkippedEvent -= new EventHandler<LanteNorConnectionEventArgs<VialSkippedEventArgs>>(OnVialSkippedEvent);
                m_eventReceiver.VialTransferEvent -= new EventHandler<LanteNorConnectionEventArgs<VialTransferEventArgs>>(OnVialTransferEvent);
                m_eventReceiver.ParameterIncrementedEvent -= new EventHandler<LanteNorConnectionEventArgs<ParameterIncrementedEventArgs>>(OnParameterIncrementedEvent);
                m_eventReceiver.SleepWakeEvent -= new EventHandler<LanteNorConnectionEventArgs<SleepWakeEventArgs>>(OnSleepWakeEvent);

                m_eventReceiver.Stop();
                m_eventReceiver.Dispose();
                // After this, Connect creates and starts a new receiver the next time it runs, for
                // example through EventReceiverUri.
                m_eventReceiver = null;
            }
        }

        /// <summary>
        /// Marks the connection as connected and raises the Connected event once.
        /// </summary>
        /// <param name="sender">The object invoking the method.</param>
        /// <param name="args">Event arguments - not used.</param>
        internal void HandleConnected(object sender, LanteNorConnectionEventArgs<EventArgs> args)
        {
            // A repeated connect is ignored until a disconnect has been reported.
            if (!this.m_connected)
            {
                this.m_connected = true;
                this.OnConnectedEvent(sender, args); // call Connected event
            }
        }

        /// <summary>
        /// Marks the connection as disconnected and raises the Disconnected event once.
        /// </summary>
        /// <param name="sender">The object invoking the method.</param>
        /// <param name="args">Event arguments - not used.</param>
        internal void HandleDisconnected(object sender, LanteNorConnectionEventArgs<EventArgs> args)
        {
            // A repeated disconnect is ignored, so Close paths that also report it do not raise
            // the event twice.
            if (this.m_connected)
            {
                this.m_connected = false;
                this.OnDisconnectedEvent(sender, args); // call Disconnected event 
            }
        }


        /// <summary>
        /// Drop the current session and connect again, requesting ownership again if it was held.
        /// </summary>
        public void Reconnect()
        {
            // Order matters. Disconnect is reported first, Close releases the license and clears
            // the client, and Connect rebuilds both and raises Connected again.
            this.HandleDisconnected(this, null);
            Close();
            Connect();
            // Close released the owner license. Connect asks again at the cached OWNER level, and
            // if that is not granted, ownership is requested explicitly.
            if (m_licenseRequestArgs != null && m_licenseRequestArgs.PrivilegeLevel == PrivilegeLevel.OWNER)
            {
                // Duration is a count of seconds. It is cast to int for the TimeSpan, and
                // RequestOwnership turns it back into seconds.
                TimeSpan duration = new TimeSpan(0, 0, (int)m_licenseRequestArgs.Duration);
                RequestOwnership(m_licenseRequestArgs.RequestorName, m_licenseRequestArgs.Challenge, m_licenseRequestArgs.Synchronous, duration);
            }
        }

        /// <summary>
        /// Obtain the GC and ALS (if present) identification along with firmware and ISO UUIDs.
        /// </summary>
        public InstrumentID ID
        {
            get
            {
                HSAccessor<object, InstrumentID> accessHS = new HSAccessor<object, InstrumentID>(Client.GetID, this);
                return accessHS.AccessHS(m_requestHeader, null);
            }
        }

        /// <summary>
        /// Obtain the GC and ALS (if present) findings on system status.
        /// </summary>
        public Status Status
        {
            get
            {
                HSAccessor<object, Status> accessHS = new HSAccessor<object, Status>(Client.GetStatus, this);
                return accessHS.AccessHS(LicenseKey, null);
            }
        }

        /// <summary>
        /// Obtain the GC and ALS datestamps associated with the very most recent power-up sequence.
        /// </summary>
        public PowerUpStatus PowerUpStatus
        {
            get
            {
                HSAccessor<object, PowerUpStatus> accessHS = new HSAccessor<object, PowerUpStatus>(Client.GetPowerUpStatus, this);
                return accessHS.AccessHS(LicenseKey, null);
            }
        }

        /// <summary>
        /// Predict the scheduled activities of a sequence based upon a given starting state. Hypothetical
        /// schedules are not stored anywhere, but simply returned using the facilities of this method.
        /// This variation of the API allows for customization of a starting
        /// state different from zero sequence index/iterations.
        /// </summary>
        /// <param name="domain">Currently CATALOG_SEQ_0 - CATALOG_SEQ_8.</param>
        /// <param name="id">A 16-bit unsigned valid over the range of 0 to 8, inclusive.</param>
        /// <param name="initialState">Relative system state to start the planned state.</param>
        /// <param name="nProjected">How many elements to project (max 255).</param>
        /// <returns>The schedule.</returns>
        public RelativeSchedule GetSequenceSchedule(StorageDomain domain, ushort id, RelativeSequenceSystemState initialState, byte nProjected)
        {
            GetSequenceScheduleRequestArgs reqArgs = new GetSequenceScheduleRequestArgs();
            GetSequenceScheduleResponseArgs response = null;
            reqArgs.InitialState = initialState;
            reqArgs.ProjectedElements = nProjected;
            HSAccessor<GetSequenceScheduleRequestArgs, GetSequenceScheduleResponseArgs> accessHS = new HSAccessor<GetSequenceScheduleRequestArgs, GetSequenceScheduleResponseArgs>(Client.GetSequenceSchedule, this);
            response = accessHS.AccessHS(LicenseKey, reqArgs);
            // If the accessor returned null after a timeout, response is null here and this line
            // throws.
            return new RelativeSchedule(response.Schedule, response.ProjectedState);
        }

        /// <summary>
        /// Predict the scheduled activities of a sequence, starting from the beginning of the sequence.
        /// </summary>
        /// <param name="domain">Currently CATALOG_SEQ_0 - CATALOG_SEQ_8.</param>
        /// <param name="id">A 16-bit unsigned valid over the range of 0 to 8, inclusive.</param>
        /// <param name="nProjected">How many elements to project (max 255).</param>
        /// <returns>The schedule.</returns>
        public RelativeSchedule GetSequenceSchedule(StorageDomain domain, ushort id, byte nProjected)
        {
            // The projection starts at index 0 of the given sequence.
            RelativeSequenceSystemState initialState = new RelativeSequenceSystemState(0U, new StorageObjectSelector(domain, id));
            return GetSequenceSchedule(domain, id, initialState, nProjected);
        }

        /// <summary>
        /// Predict the scheduled activities of a sequence, starting from the beginning of the sequence.
        /// </summary>
        /// <param name="which">Sequence number identified by domain (CATALOG_SEQ_0 - CATALOG_SEQ_8) & ID (0 - 8, inclusive).</param>
        /// <param name="nProjected">How many elements to project (max 255).</param>
        /// <returns>The schedule.</returns>
        public RelativeSchedule GetSequenceSchedule(StorageUri which, byte nProjected)
        {
            return GetSequenceSchedule(which.Domain, which.ID, nProjected);
        }

        /// <summary>
        /// Obtain hypothetical "Projection" of future actions, which assumes the current
        /// conditions to persist without significant modifications. 
        /// </summary>
        /// <param name="nHistory">Count of sample activities in the past.</param>
        /// <param name="nProjected">Count of samples activities in the future.</param>
        /// <returns>The active schedule.</returns>
        public AbsoluteSchedule GetActiveSchedule(byte nHistory, byte nProjected)
        {
            GetActiveScheduleRequestArgs reqArgs = new GetActiveScheduleRequestArgs();
            reqArgs.HistoryElements = nHistory;
            reqArgs.ProjectedElements = nProjected;
            HSAccessor<GetActiveScheduleRequestArgs, GetActiveScheduleResponseArgs> accessHS = new HSAccessor<GetActiveScheduleRequestArgs, GetActiveScheduleResponseArgs>(Client.GetActiveSchedule, this);
            GetActiveScheduleResponseArgs response = accessHS.AccessHS(LicenseKey, reqArgs);
            return new AbsoluteSchedule(response.Schedule, response.ProjectedState);
        }

        /// <summary>
        /// Ping the instrument in a simple way.
        /// </summary>
        /// <param name="message">What to echo.</param>
        /// <returns>Copy of what was sent.</returns>
        public string Echo(string message)
        {
            HSAccessor<string, string> accessHS = new HSAccessor<string, string>(Client.Echo, this);
            return accessHS.AccessHS(LicenseKey, message);
        }

        /// <summary>
        /// Asks the instrument to raise the Test Event.
        /// </summary>
        /// <param name="message">Message text to identify the source (not sent).</param>
        public void CallTestEvent(string message)
        {
            HSAccessor<string, object> accessHS = new HSAccessor<string, object>(Client.TestEvent, this);
            // The message parameter is not sent; the request carries no arguments.
            accessHS.AccessHS(LicenseKey, null);
        }

        /// <summary>
        /// Run the zone test with default parameters.
        /// </summary>
        /// <param name="licenseKey">License key to use for the request.</param>
        public void StartZoneTest(string licenseKey)
        {
            StartZoneTest(licenseKey, null);
        }

        /// <summary>
        /// ZoneTest Version 7.00+ - Run the zone test with the selected parameters.
        /// </summary>
        /// <param name="licenseKey">License key to use for the request.</param>
        /// <param name="inputs">The values to use during the zone testing process.</param>
        public void StartZoneTest(string licenseKey, ZoneTestInputParameters inputs)
        {
            HSAccessor<ZoneTestInputParameters, object> accessHS = new HSAccessor<ZoneTestInputParameters,object>(Client.StartZoneTest, this);
            accessHS.AccessHS(licenseKey, inputs);
        }

        /// <summary>
        /// ClockTimeDate Version 6.00+ - Read or set the date and time on the instrument.
        /// </summary>
        /// <value>The date and time</value>
        public ClockDateTime ClockDateTime
        {
            get
            {
                HSAccessor<object, ClockDateTime> accessHS = new HSAccessor<object,ClockDateTime>(Client.GetClockDateTime, this);
                return accessHS.AccessHS(this.LicenseKey, null);
            }
            set
            {
                // A null clock value is rejected locally, before any request is made.
                if (value == null)
                    throw new ArgumentNullException();
                HSAccessor<ClockDateTime, object> accessHS = new HSAccessor<ClockDateTime, object>(Client.SetClockDateTime, this);
                accessHS.AccessHS(LicenseKey, value);
            }
        }

        /// <summary>
        /// Current secret code - would normally be kept out of sight as it is used to provide access to commands.
        /// </summary>
        public string LicenseKey
        {
            get
            {
                if (string.IsNullOrEmpty(m_requestHeader))
                    Connect();
                return m_requestHeader;
            }
        }

        /// <summary>
        /// Identity of the distinct client possessing ownership. Useful to identify which machine is holding a session.
        /// </summary>
        public string OwnerName
        {
            get
            {
                if (string.IsNullOrEmpty(m_ownerName))
                    Connect();
                return m_ownerName;
            }
        }

        /// <summary>
        /// ConfigurationVersion 2.00.
        /// </summary>
        /// <param name="fixedRevision">Debugging</param>
        /// <param name="userRevision">Debugging</param>
        /// <returns>Summary</returns>
        public EffectiveConfiguration GetEffectiveConfiguration(out uint fixedRevision, out uint userRevision)
        {
            HSAccessor<object, GetEffectiveConfigurationResponseArgs> accessHS = new HSAccessor<object, GetEffectiveConfigurationResponseArgs>(Client.GetEffectiveConfiguration, this);
            GetEffectiveConfigurationResponseArgs response = accessHS.AccessHS(LicenseKey, null);
            fixedRevision = response.FixedRevision;
            userRevision = response.UserRevision;
            return response.EffectiveConfiguration;
        }

        /// <summary>
        /// ConfigurationVersion 2.00.
        /// </summary>
        /// <returns>Summary</returns>
        public EffectiveConfiguration GetEffectiveConfiguration()
        {
            uint fixedRev;
            uint userRev;
            return GetEffectiveConfiguration(out fixedRev, out userRev);
        }

        /// <summary>
        /// ConfigurationVersion 2.00.
        /// </summary>
        /// <returns>Summary</returns>
        public FixedConfiguration GetFixedConfiguration()
        {
            uint rev;
            return GetFixedConfiguration(out rev);
        }

        /// <summary>
        /// ConfigurationVersion 2.00.
        /// </summary>
        /// <returns>Summary</returns>
        public UserConfiguration GetUserConfiguration()
        {
            uint rev;
            return GetUserConfiguration(out rev);
        }

        /// <summary>
        /// ConfigurationVersion 2.00.
        /// </summary>
        /// <param name="revision">Version number</param>
        /// <returns>Summary</returns>
        public FixedConfiguration GetFixedConfiguration(out uint revision)
        {
            HSAccessor<object, GetFixedConfigurationResponseArgs> accessHS = new HSAccessor<object, GetFixedConfigurationResponseArgs>(Client.GetFixedConfiguration, this);
            GetFixedConfigurationResponseArgs response = accessHS.AccessHS(LicenseKey, null);
            revision = response.Revision;
            return response.FixedConfiguration;
        }

        /// <summary>
        /// ConfigurationVersion 2.00.
        /// </summary>
        /// <param name="revision">Version number</param>
        /// <returns>Summary</returns>
        public UserConfiguration GetUserConfiguration(out uint revision)
        {
            HSAccessor<object, GetUserConfigurationResponseArgs> accessHS = new HSAccessor<object, GetUserConfigurationResponseArgs>(Client.GetUserConfiguration, this);
            GetUserConfigurationResponseArgs response = accessHS.AccessHS(LicenseKey, null);
            revision = response.Revision;
            return response.UserConfiguration;
        }

        /// <summary>
        /// ConfigurationVersion 2.00.
        /// </summary>
        /// <param name="config">Configuration options</param>
        /// <returns>Revision</returns>
        public uint SetUserConfiguration(UserConfiguration config)
        {
            // The null check happens before Client is touched, so a bad argument never triggers a
            // connect.
            if (config == null)
                throw new ArgumentNullException("config");
            HSAccessor<UserConfiguration, SetUserConfigurationResponseArgs> accessHS = new HSAccessor<UserConfiguration, SetUserConfigurationResponseArgs>(Client.SetUserConfiguration, this);
            SetUserConfigurationResponseArgs response = accessHS.AccessHS(LicenseKey, config);
            return response.Revision;
        }

        /// <summary>
        /// ConfigurationVersion 2.00.
        /// </summary>
        public void ResetUserConfiguration()
        {
            HSAccessor<object, object> accessHS = new HSAccessor<object, object>(Client.ResetUserConfiguration, this);
            accessHS.AccessHS(LicenseKey, null);
        }

        /// <summary>
        /// CounterVersion 1.00
        /// </summary>
        /// <param name="which">Specific counter, or UNKNOWN for all</param>
        /// <returns>Summares.</returns>
        public CounterStatus GetCounterStatus(CounterSelector[] which)
        {
            GetCounterStatusRequestArgs request = new GetCounterStatusRequestArgs();
            request.Counters = which;
            HSAccessor<GetCounterStatusRequestArgs, CounterStatusElement[]> accessHS = new HSAccessor<GetCounterStatusRequestArgs, CounterStatusElement[]>(Client.GetCounterStatus, this);
            return new CounterStatus(accessHS.AccessHS(LicenseKey, request));
        }

        /// <summary>
        /// VialCatalog Version 1.00 - Obtain overview of all known samples in the GC catalog. There is no
        ///                            corresponding Set method, since the sample catalog is inherently managed internally.
        /// </summary>
        /// <param name="revision">Debugging</param>
        /// <returns>The summary list of all SampleInfoElements</returns>
        public SampleCatalog GetSampleCatalog(out uint revision)
        {
            HSAccessor<object, GetSampleCatalogResponseArgs> accessHS = new HSAccessor<object, GetSampleCatalogResponseArgs>(Client.GetSampleCatalog, this);
            GetSampleCatalogResponseArgs response = accessHS.AccessHS(LicenseKey, null);
            revision = response.Revision;
            return new SampleCatalog(response.SampleCatalog);
        }

        /// <summary>
        /// VialCatalog Version 1.00 - Obtain overview of all known samples in the GC catalog. There is no
        ///                            corresponding Set method, since the sample catalog is inherently managed internally.
        /// </summary>
        /// <returns>The summary list of all SampleInfoElements</returns>
        public SampleCatalog GetSampleCatalog()
        {
            uint rev = 0;
            return GetSampleCatalog(out rev);
        }

        /// <summary>
        /// VialCatalog Version 1.00 - The command clears out all the sample catalog entries.
        /// </summary>
        public void ResetSampleCatalog()
        {
            HSAccessor<object, object> accessHS = new HSAccessor<object, object>(Client.ResetSampleCatalog, this);
            // A placeholder object is passed as the request; only the license identifies the call.
            accessHS.AccessHS(LicenseKey, new Object());
        }

        /// <summary>
        /// VialCatalog Version 1.00 - Read-only utility method for obtaining a quick summary of the samples currently
        ///                            in the autosampler. There is no corresponding Set method, because this status is
        ///                            extracted automatically from the instrument.
        /// </summary>
        /// <returns>The summary of SequenceVialStatusTheStatusEnum for location within the autosampler trays.</returns>
        public SequenceVialStatus GetSequenceVialStatus()
        {
            HSAccessor<object, SequenceVialStatus> accessHS = new HSAccessor<object, SequenceVialStatus>(Client.GetSequenceVialStatus, this);
            SequenceVialStatus seqvialstatus = new SequenceVialStatus(accessHS.AccessHS(LicenseKey, null));
            return seqvialstatus;
        }

        /// <summary>
        /// MethodCatalog Version 1.00 - Access to the catalog of GC methods associated with the storage domain.
        /// </summary>
        /// <param name="domain">Volatile or non-volatile storage space.</param>
        /// <returns>Method Catalog along with each crossreferenced method instance by ID.</returns>
        public MethodCatalog GetMethodCatalog(StorageDomain domain)
        {
            HSAccessor<StorageDomainSelector, MethodCatalog> accessHS = new HSAccessor<StorageDomainSelector, MethodCatalog>(Client.GetMethodCatalog, this);
            return accessHS.AccessHS(LicenseKey, (StorageDomainSelector)domain);
        }

        /// <summary>
        /// MethodCatalog Version 1.00 - Load a method instance into the instrument. This method instance may be
        /// referenced subsequently by a domain (i.e.: volatile or nonvolatile) and an identifier (a.k.a.) an "ID".
        /// </summary>
        /// <param name="which">Use this domain and ID to specify the destination of the new method.</param>
        /// <param name="method">All the GC and ALS parameters minus include the name of the method.</param>
        /// <returns>The newly assigned method revision.</returns>
        public uint SetMethod(StorageObjectSelector which, MethodSetpoints method)
        {
            if (method == null)
                throw new ArgumentNullException("method");
            SetMethodRequestArgs reqArgs = new SetMethodRequestArgs();
            reqArgs.Method = method;
            reqArgs.Selector = which;
            HSAccessor<SetMethodRequestArgs, SetMethodResponseArgs> accessHS = new HSAccessor<SetMethodRequestArgs, SetMethodResponseArgs>(Client.SetMethod, this);
            SetMethodResponseArgs response = accessHS.AccessHS(LicenseKey, reqArgs);
            return response.Revision;
        }

        /// <summary>
        /// Store a method, along with an optional configuration, at the given path.
        /// 
        ///  * supports method administration
        ///  * 2.10
        /// </summary>
        /// <param name="path">Destination path of the method.</param>
        /// <param name="methodSetpoints">All the GC and ALS parameters of the method.</param>
        /// <param name="configuration">Optional configuration stored with the method.</param>
        /// <returns>The newly assigned method revision.</returns>
        public uint SetMethodPlus(string path, MethodSetpoints methodSetpoints, EffectiveConfiguration configuration = null)
        {
            if (methodSetpoints == null)
                throw new ArgumentNullException("methodSetpoints");
            SetMethodPlusRequestArgs reqArgs = new SetMethodPlusRequestArgs();
            reqArgs.Path = path;
            reqArgs.MethodPlus = new MethodPlus();
            reqArgs.MethodPlus.MethodSetpoints = methodSetpoints;
            reqArgs.MethodPlus.Configuration = configuration;
            HSAccessor<SetMethodPlusRequestArgs, SetMethodPlusResponseArgs> accessHS = new HSAccessor<SetMethodPlusRequestArgs, SetMethodPlusResponseArgs>(Client.SetMethodPlus, this);
            SetMethodPlusResponseArgs response = accessHS.AccessHS(LicenseKey, reqArgs);
            return response.Revision;
        }

        /// <summary>
        /// MethodCatalog Version 1.00 - Load a method instance into the instrument. This method instance may be
        /// referenced subsequently by a domain (i.e.: volatile or nonvolatile) and an identifier (a.k.a.) an "ID".
        /// </summary>
        /// <param name="which">Use this domain and ID to specify the destination of the new method.</param>
        /// <param name="method">All the GC and ALS parameters minus include the name of the method.</param>
        /// <returns>The newly assigned method revision.</returns>
        public uint SetMethod(MethodUri which, MethodSetpoints method)
        {
            return SetMethod(StorageObjectSelector.MethodSelector(this, which), method);
        }

        /// <summary>
        /// MethodCatalog Version 1.00 - Retrieve a specific method. The method may be in either the volatile
        /// or nonvolatile domains.
        /// </summary>
        /// <param name="which">The specific method domain and ID.</param>
        /// <returns>The contents of the method, along with name.</returns>
        public MethodSetpoints GetMethod(MethodUri which)
        {
            uint revision;
            return GetMethod(StorageObjectSelector.MethodSelector(this, which), out revision);
        }

        /// <summary>
        /// MethodCatalog Version 1.00 - Retrieve a specific method. The method may be in either the volatile
        /// or nonvolatile domains.
        /// </summary>
        /// <param name="which">The specific method domain and ID.</param>
        /// <param name="revision">Debugging purposes. Obtains the revision quickly.</param>
        /// <returns>The contents of the method, along with name.</returns>
        public MethodSetpoints GetMethod(StorageObjectSelector which, out uint revision)
        {
            HSAccessor<StorageObjectSelector, GetMethodResponseArgs> accessHS = new HSAccessor<StorageObjectSelector, GetMethodResponseArgs>(Client.GetMethod, this);
            GetMethodResponseArgs response = accessHS.AccessHS(LicenseKey, which);
            revision = response.Revision;
            return response.MethodSetpoints;
        }

        /// <summary>
        /// MethodCatalog Version 1.00 - Retrieve a specific method. The method may be in either the volatile
        /// or nonvolatile domains.
        /// </summary>
        /// <param name="which">The specific method domain and ID.</param>
        /// <param name="revision">Debugging purposes. Obtains the revision quickly.</param>
        /// <returns>The contents of the method, along with name.</returns>
        public MethodSetpoints GetMethod(MethodUri which, out uint revision)
        {
            return GetMethod(StorageObjectSelector.MethodSelector(this, which), out revision);
        }

        /// <summary>
        /// Retrieve a method, along with its configuration, stored at the given path.
        /// </summary>
        /// <param name="path">Path of the method.</param>
        /// <param name="revision">Debugging purposes. Obtains the revision quickly.</param>
        /// <returns>The contents of the method.</returns>
        public MethodPlus GetMethodPlus(string path, out uint revision)
        {
            GetMethodPlusRequestArgs reqArgs = new GetMethodPlusRequestArgs();
            reqArgs.Path = path;
            HSAccessor<GetMethodPlusRequestArgs, MethodPlus> accessHS = new HSAccessor<GetMethodPlusRequestArgs, MethodPlus>(Client.GetMethodPlus, this);
            MethodPlus response = accessHS.AccessHS(LicenseKey, reqArgs);
            revision = response.Revision;
            return response;
        }

        /// <summary>
        /// MethodCatalog Version 1.00 - Retrieve the name given to a method when it was stored in the GC service.
        /// </summary>
        /// <param name="which">Method identifier consisting of domain and ID parameters</param>
        /// <returns>Null if the method instance does not exist.</returns>
        public string GetMethodName(MethodUri which)
        {
            StorageObjectSelector selector = StorageObjectSelector.MethodSelector(this, which);
            HSAccessor<StorageObjectSelector, string> accessHS = new HSAccessor<StorageObjectSelector, string>(Client.GetMethodName, this);
            return accessHS.AccessHS(LicenseKey, selector);
        }

        public int GetMethodID(MethodUri which)
        {
            // This resolves the URI locally through MethodSelector and returns only its ID.
            return StorageObjectSelector.MethodSelector(this, which).ID;
        }

        /// <summary>
        /// MethodCatalog Version 1.00 - Changes the name given to a method, while maintaining the contents and identity of the method itself.
        /// </summary>
        /// <param name="which">The method identifier whose name is to be changed</param>
        /// <param name="name">The new name to be given to the method</param>
        public void SetMethodName(MethodUri which, string name)
        {
            SetMethodNameRequestArgs reqArgs = new SetMethodNameRequestArgs();
            reqArgs.Name = name;
            reqArgs.Selector = StorageObjectSelector.MethodSelector(this, which);
            HSAccessor<SetMethodNameRequestArgs, object> accessHS = new HSAccessor<SetMethodNameRequestArgs, object>(Client.SetMethodName, this);
            accessHS.AccessHS(LicenseKey, reqArgs);
        }

        /// <summary>
        /// VialCatalog Version 1.00 - Enter expected information relating to a vial, such as the barcode and vial size to expect.
        /// </summary>
        /// <param name="vialID">The vialID relating to a row in a tray</param>
        /// <param name="info">The sample info in this connection, most likely an expected barcode</param>
        public void SetSampleInfo(byte vialID, SampleInfo info)
        {
            if (info == null)
                throw new ArgumentNullException("info");

            // Only the expected barcode, the expected vial size and the sample id are sent.
            // info.Barcode and info.VialSize must both be non-null, or their Expected values
            // cannot be read.
            SampleInfo infoCopy = new SampleInfo();
            infoCopy.Barcode = new SampleInfoBarcode();
            infoCopy.Barcode.Expected = info.Barcode.Expected;

            infoCopy.VialSize = new SampleInfoVialSize();
            infoCopy.VialSize.Expected = info.VialSize.Expected;

            infoCopy.SampleID = info.SampleID;

            SetSampleInfoRequestArgs reqArgs = new SetSampleInfoRequestArgs();
            reqArgs.Info = infoCopy;
            reqArgs.VialID = vialID;
            HSAccessor<SetSampleInfoRequestArgs, object> accessHS = new HSAccessor<SetSampleInfoRequestArgs, object>(Client.SetSampleInfo, this);
            accessHS.AccessHS(LicenseKey, reqArgs);
        }

        /// <summary>
        /// VialCatalog Version 1.00 - Read-only utility allowing quick status information to be obtainted for a particular vial.
        /// </summary>
        /// <param name="vialID">Identifier of the vial.</param>
        /// <returns>Status of the sample.</returns>
        public SampleStatus GetSampleStatus(byte vialID)
        {
            HSAccessor<byte, SampleStatus> accessHS = new HSAccessor<byte, SampleStatus>(Client.GetSampleStatus, this);
            return accessHS.AccessHS(LicenseKey, vialID);
        }

        /// <summary>
        /// SequenceCatalog Version 1.00 - Obtain elements of a sequence. Returns null if the sequence is empty.
        /// </summary>
        /// <param name="domain">VOLATILE_SEQ_0 or NONE_VOLATILE_SEQ_0 - NONE_VOLATILE_SEQ_9 (inclusive only).</param>
        /// <param name="id">Desired sequence number between 0 and 9.</param>
        /// <param name="first">The index of the first element in the sequence that may be obtained.</param>
        /// <param name="nElements">The maximum number of elements to obtain.</param>
        /// <param name="rev">The current revision of the requested sequence.</param>
        /// <returns>The elements in the accessed sequence identified by the domain and id parameters.</returns>
        public SequenceElements GetSequenceElements(StorageDomain domain, byte id, ushort first, ushort nElements, out uint rev)
        {
            GetSequenceElementsRequestArgs reqArgs = new GetSequenceElementsRequestArgs();
            SequenceCatalog cat = GetSequenceCatalog(domain);
            // The catalog is read first, so an empty sequence returns null without a second
            // request. In that case rev comes from the catalog entry. id indexes the catalog array
            // directly, so an id outside that array throws before any element request is sent.
            if (cat.Sequence[id].Size == 0)
            {
                rev = cat.Sequence[id].Revision;
                return null;
            }
            SequenceElements seq = new SequenceElements();
            reqArgs.Domain = (StorageDomainSelector)domain;
            reqArgs.First = first;
            reqArgs.ID = id;
            reqArgs.MaxItems = nElements;
            HSAccessor<GetSequenceElementsRequestArgs, GetSequenceElementsResponseArgs> accessHS = new HSAccessor<GetSequenceElementsRequestArgs, GetSequenceElementsResponseArgs>(Client.GetSequenceElements, this);
            GetSequenceElementsResponseArgs response = accessHS.AccessHS(LicenseKey, reqArgs);
            rev = response.Revision;
            seq.Element = response.Element;
            return seq;
        }

        /// <summary>
        /// SequenceCatalog Version 1.00 - Obtain elements of a sequence. Returns null if the sequence is empty.
        /// </summary>
        /// <param name="domain">VOLATILE_SEQ_0 or NONE_VOLATILE_SEQ_0 - NONE_VOLATILE_SEQ_9 (inclusive only).</param>
        /// <param name="id">Desired sequence number between 0 and 9.</param>
        /// <param name="first">The index of the first element in the sequence that may be obtained.</param>
        /// <param name="nElements">The maximum number of elements to obtain.</param>
        /// <param name="rev">The current revision of the requested sequence.</param>
        /// <returns>The elements in the accessed sequence identified by the domain and id parameters.</returns>
        public SequenceElements GetSequenceElements(StorageDomain domain, ushort id, ushort first, ushort nElements, out uint rev)
        {
            // The id is narrowed to a byte, so values above 255 wrap; for example 256 becomes 0.
            return GetSequenceElements(domain, (byte)id, first, nElements, out rev);
        }

        /// <summary>
        /// SequenceCatalog Version 1.00 - Obtain elements of a sequence. Returns null if the sequence is empty.
        /// </summary>
        /// <param name="which">Which sequence in a domain.</param>
        /// <param name="first">The index of the first element in the sequence, minimum is 0.</param>
        /// <param name="nElements">The maxmimum number of items to obtain in the atomic transaction.</param>
        /// <param name="rev">The current revision of the requested sequence - helpful for debugging.</param>
        /// <returns>The elements in the accessed sequence.</returns>
        public SequenceElements GetSequenceElements(StorageUri which, ushort first, ushort nElements, out uint rev)
        {
            return GetSequenceElements(which.Domain, which.ID, first, nElements, out rev);
        }

        /// <summary>
        /// SequenceCatalog Version 1.00 - Append sequence elements to the end of a sequence.
        /// </summary>
        /// <param name="domain">VOLATILE_SEQ_0 or NONE_VOLATILE_SEQ_0 - NONE_VOLATILE_SEQ_9 (inclusive only).</param>
        /// <param name="id">Desired sequence number between 0 and 9.</param>
        /// <param name="elements">Series of sample elements with control elements optionally interspersed therein.</param>
        /// <param name="sequenceName">Name of the sequence.</param>
        /// <param name="rev">Revision</param>
        public void AppendSequenceElements(StorageDomain domain, ushort id, SequenceElements elements, string sequenceName, out uint rev)
        {
            if (elements == null)
                throw new ArgumentNullException("elements");
            AppendSequenceElementsRequestArgs reqArgs = new AppendSequenceElementsRequestArgs();
            reqArgs.Domain = (StorageDomainSelector)domain;
            reqArgs.Items = elements.Element;
            reqArgs.ID = id;
            reqArgs.SequenceName = sequenceName;
            HSAccessor<AppendSequenceElementsRequestArgs, AppendSequenceElementsResponseArgs> accessHS = new HSAccessor<AppendSequenceElementsRequestArgs, AppendSequenceElementsResponseArgs>(Client.AppendSequenceElements, this);
            AppendSequenceElementsResponseArgs response = accessHS.AccessHS(LicenseKey, reqArgs);
            rev = response.Revision;
        }

        /// <summary>
        /// SequenceCatalog Version 1.00 - Append sequence elements to the end of a sequence.
        /// </summary>
        /// <param name="which">Which sequence in a domain.</param>
        /// <param name="elements">Series of sample elements with control elements optionally interspersed therein.</param>
        /// <param name="sequenceName">Name of the sequence.</param>
        /// <param name="rev">The current revision is returned only.</param>
        public void AppendSequenceElements(StorageUri which, SequenceElements elements, string sequenceName, out uint rev)
        {
            AppendSequenceElements(which.Domain, which.ID, elements, sequenceName, out rev);
        }

        public void AppendSequenceElements(string which, SequenceElements elements, string sequenceName, out uint rev)
        {
            AppendSequenceElements(new StorageUri(which), elements, sequenceName, out rev);
        }

        /// <summary>
        /// SequenceCatalog Version 1.00 - Append sequence elements to the end of a sequence.
        /// </summary>
        /// <param name="domain">VOLATILE_SEQ_0 or NONE_VOLATILE_SEQ_0 - NONE_VOLATILE_SEQ_9 (inclusive only).</param>
        /// <param name="id">Desired sequence number between 0 and 9.</param>
        /// <param name="elements">Series of sample elements with control elements optionally interspersed therein.</param>
        /// <param name="sequenceName">Name of the sequence.</param>
        public void AppendSequenceElements(StorageDomain domain, ushort id, SequenceElements elements, string sequenceName)
        {
            uint rev;
            AppendSequenceElements(domain, id, elements, sequenceName, out rev);
        }

        /// <summary>
        /// SequenceCatalog Version 1.00 - Append sequence elements to the end of a sequence.
        /// </summary>
        /// <param name="which">Which sequence in a domain.</param>
        /// <param name="elements">Series of sample elements with control elements optionally interspersed therein.</param>
        /// <param name="sequenceName">Name of the sequence.</param>
        public void AppendSequenceElements(StorageUri which, SequenceElements elements, string sequenceName)
        {
            AppendSequenceElements(which.Domain, which.ID, elements, sequenceName);
        }

        public void AppendSequenceElements(string which, SequenceElements elements, string sequenceName)
        {
            AppendSequenceElements(new StorageUri(which), elements, sequenceName);
        }


        /// <summary>
        /// SequenceCatalog Version 1.00 - Insert sequence elements into a sequence before the given index.
        /// </summary>
        /// <param name="domain">VOLATILE_SEQ_0 or NONE_VOLATILE_SEQ_0 - NONE_VOLATILE_SEQ_9 (inclusive only).</param>
        /// <param name="id">Desired sequence number between 0 and 9.</param>
        /// <param name="elements">Series of sample elements with control elements optionally interspersed therein.</param>
        /// <param name="before">The index where the new elements are subsequently placed</param>
        /// <param name="rev">Revision</param>
        public void InsertSequenceElements(StorageDomain domain, ushort id, SequenceElements elements, ushort before, out uint rev)
        {
            if (elements == null)
                throw new ArgumentNullException("elements");
            InsertSequenceElementsRequestArgs reqArgs = new InsertSequenceElementsRequestArgs();
            reqArgs.Domain = (StorageDomainSelector)domain;
            reqArgs.Items = elements.Element;
            reqArgs.ID = id;
            reqArgs.Before = before;
            HSAccessor<InsertSequenceElementsRequestArgs, InsertSequenceElementsResponseArgs> accessHS = new HSAccessor<InsertSequenceElementsRequestArgs, InsertSequenceElementsResponseArgs>(Client.InsertSequenceElements, this);
            InsertSequenceElementsResponseArgs response = accessHS.AccessHS(LicenseKey, reqArgs);
            rev = response.Revision;
        }

        /// <summary>
        /// Insert items into a sequence before the supplied element index.
        /// </summary>
        /// <param name="which">Which sequence in a domain.</param>
        /// <param name="elements">The elements to be inserted.</param>
        /// <param name="before">The index where the new elements are subsequently placed.</param>
        /// <param name="rev">The current revision is returned.</param>
        public void InsertSequenceElements(StorageUri which, SequenceElements elements, ushort before, out uint rev)
        {
            InsertSequenceElements(which.Domain, which.ID, elements, before, out rev);
        }

        /// <summary>
        /// SequenceCatalog Version 1.00 - Remove all sequence elements for sequence with the specified ID.
        /// </summary>
        /// <param name="domain">The domain containing the sequence to delete.  The domain must be non-volatile.</param>
        /// <param name="id">The sequence ID.</param>
        /// <param name="rev">The original revision is returned.</param>
        public void ClearSequence(StorageDomain domain, ushort id, out uint rev)
        {
            ClearSequenceRequestArgs reqArgs = new ClearSequenceRequestArgs();
            reqArgs.Domain = (StorageDomainSelector)domain;
            reqArgs.ID = id;
            HSAccessor<ClearSequenceRequestArgs, ClearSequenceResponseArgs> accessHS = new HSAccessor<ClearSequenceRequestArgs, ClearSequenceResponseArgs>(Client.ClearSequence, this);
            ClearSequenceResponseArgs response = accessHS.AccessHS(LicenseKey, reqArgs);
            rev = response.Revision;
        }

        /// <summary>
        /// SequenceCatalog Version 1.00 - Remove all sequence elements for sequence specified.
        /// </summary>
        /// <param name="which">The sequence to delete, the domain must be non-volatile.</param>
        /// <param name="rev">The original revision is returned.</param>
        public void ClearSequence(StorageUri which, out uint rev)
        {
            ClearSequence(which.Domain, which.ID, out rev);
        }

        /// <summary>
        /// SequenceCatalog Version 1.00 - Remove all sequence elements for sequence with the specified ID.
        /// </summary>
        /// <param name="domain">The volatile and one of the non-volatile domains constitute a composite set.</param>
        /// <param name="id">The sequence ID.</param>
        public void ClearSequence(StorageDomain domain, ushort id)
        {
            uint rev;
            ClearSequence(domain, id, out rev);
        }

        /// <summary>
        /// SequenceCatalog Version 1.00 - Remove all sequence elements for sequence specified.
        /// </summary>
        /// <param name="which">The sequence to delete, the domain must be non-volatile.</param>
        public void ClearSequence(StorageUri which)
        {
            ClearSequence(which.Domain, which.ID);
        }


        /// <summary>
        /// SequenceCatalog Version 1.00 - Set the interlock state for a specific vial.
        /// If some vials are interlocked, the autosampler robot does not retrieve them from the tray.
        /// </summary>
        /// <param name="sel">Vial location specifier.</param>
        /// <param name="interlock">Whether to interlock the locatio against use. True to Disable, false to Enable.</param>
        public void SetVialInterlock(VialLocationSelector sel, bool interlock)
        {
            if (sel == null)
                throw new ArgumentNullException("sel");
            // A single vial is expressed as a range whose minimum and maximum are the same
            // location.
            SetVialInterlock((VialLocationDomain)sel.Domain, sel.Location, sel.Location, interlock);
        }

        /// <summary>
        /// SequenceCatalog Version 1.00 - Set the interlock state for a range of vials.
        /// If some vials are interlocked, the autosampler robot does not retrieve them from the tray.
        /// </summary>
        /// <param name="domain">Vial location domain.</param>
        /// <param name="min">Minimum and starting sample vial tray location controlled.</param>
        /// <param name="max">Implementation maximum builds a range together with the minimum location.</param>
        /// <param name="interlock">Whether to interlock the locatio against use. True to Disable, false to Enable.</param>
        public void SetVialInterlock(VialLocationDomain domain, byte min, byte max, bool interlock)
        {
            SetVialInterlockRequestArgs reqArgs = new SetVialInterlockRequestArgs();
            reqArgs.Domain = (VialLocationDomainSelector)domain;
            reqArgs.Interlock = interlock;
            reqArgs.Min = min;
            reqArgs.Max = max;
            HSAccessor<SetVialInterlockRequestArgs, object> accessHS = new HSAccessor<SetVialInterlockRequestArgs, object>(Client.SetVialInterlock, this);
            accessHS.AccessHS(LicenseKey, reqArgs);
        }

        /// <summary>
        /// SequenceCatalog Version 1.00 - Read back the interlock state of a vial location.
        /// </summary>
        /// <param name="sel">As was previously set with the interlock commands, SetVialInterlock().</param>
        /// <returns>True if the location is interlocked.</returns>
        public bool GetVialInterlock(VialLocationSelector sel)
        {
            HSAccessor<VialLocationSelector, bool> accessHS = new HSAccessor<VialLocationSelector,bool>(Client.GetVialInterlock, this);
            return accessHS.AccessHS(LicenseKey, sel);
        }

        /// <summary>
        /// SequenceCatalog Version 1.00 - Read back the system wide interlock state.
        /// </summary>
        /// <returns>System wide state of the interlock.</returns>
        public OnOffState GetInterlock()
        {
            HSAccessor<object, OnOffState> accessHS = new HSAccessor<object, OnOffState>(Client.GetInterlock, this);
            return accessHS.AccessHS(LicenseKey, null);
        }

        /// <summary>
        /// SequenceCatalog Version 1.00 - Set the system wide interlock state.
        /// </summary>
        /// <param name="interlock">System wide interlock state.</param>
        public void SetInterlock(OnOffState interlock)
        {
            HSAccessor<OnOffState, object> accessHS = new HSAccessor<OnOffState,object>(Client.SetInterlock, this);
            accessHS.AccessHS(LicenseKey, interlock);
        }

        /// <summary>
        /// SequenceCatalog Version 1.00 - Remove sequence elements beginning from a given index and continuing for the given number of elements.
        /// 
        /// One idiom, when removing sequence elements, would be to first use GetSequenceElements, repeatedly, possibly filtering the results and
        /// keeping the index of each returned element which must be removed.
        /// 
        /// The next step would be to call RemoveFromSequence for each element and to check its status.
        /// 
        /// A rule of thumb in developing this type of code is to work backward through the list of indexes to be removed, as removing an element
        /// from the middle of a sequence will shift the subsequent elements to lower indexes. Hence if we always work from the bottom of the
        /// sequence moving up, the indexes of the elements to be removed will remain constant as the removal process continues.
        /// </summary>
        /// <param name="which">Sequence is identified by both domain and ID.</param>
        /// <param name="first">Index of first element in sequence to be removed (begins at 0).</param>
        /// <param name="maxItems">Number of elements to remove, starting at "first."</param>
        /// <param name="rev">Pre-operation revision</param>
        public void RemoveFromSequence(StorageUri which, ushort first, ushort maxItems, out uint rev)
        {
            RemoveFromSequence(which.Domain, which.ID, first, maxItems, out rev);
        }
        
        public void RemoveFromSequence(StorageDomain domain, ushort id, ushort first, ushort maxItems, out uint rev)
        {
            // The same byte narrowing applies here; id 300 would address sequence 44.
            RemoveFromSequence(domain, (byte)id, first, maxItems, out rev);
        }

        /// <summary>
        /// One idiom, when removing sequence elements, would be to first use GetSequenceElements, repeatedly, possibly filtering the results and
        /// keeping the index of each returned element which must be removed.
        /// 
        /// The next step would be to call RemoveFromSequence for each element and to check its status.
        /// 
        /// A rule of thumb in developing this type of code is to work backward through the list of indexes to be removed, as removing an element
        /// from the middle of a sequence will shift the subsequent elements to lower indexes. Hence if we always work from the bottom of the
        /// sequence moving up, the indexes of the elements to be removed will remain constant as the removal process continues.
        /// </summary>
        /// <param name="domain">The domain of the sequence</param>
        /// <param name="id">The sequence ID</param>
        /// <param name="first">The index to begin removal from.</param>
        /// <param name="maxItems">Number of items to remove.</param>
        /// <param name="rev">Pre-operation Revision</param>
        public void RemoveFromSequence(StorageDomain domain, byte id, ushort first, ushort maxItems, out uint rev)
        {
            RemoveSequenceElementsRequestArgs reqArgs = new RemoveSequenceElementsRequestArgs();
            reqArgs.Domain = (StorageDomainSelector)domain;
            reqArgs.ID = id;
            reqArgs.First = first;
            reqArgs.MaxItems = maxItems;
            HSAccessor<RemoveSequenceElementsRequestArgs, RemoveSequenceElementsResponseArgs> accessHS = new HSAccessor<RemoveSequenceElementsRequestArgs, RemoveSequenceElementsResponseArgs>(Client.RemoveSequenceElements, this);
            RemoveSequenceElementsResponseArgs response = accessHS.AccessHS(LicenseKey, reqArgs);
            rev = response.Revision;
        }

        /// <summary>
        /// SequenceCatalog Version 1.00 - Get a synopsis of the sequences in a domain.
        /// </summary>
        /// <param name="domain">The domain containing the sequences about which information is requested.</param>
        /// <returns>Noted</returns>
        public SequenceCatalog GetSequenceCatalog(StorageDomain domain)
        {
            HSAccessor<StorageDomainSelector, SequenceCatalog> accessHS = new HSAccessor<StorageDomainSelector, SequenceCatalog>(Client.GetSequenceCatalog, this);
            return accessHS.AccessHS(LicenseKey, (StorageDomainSelector)domain);
        }

        /// <summary>
        /// VialCatalog Version 1.00 - Obtain the vial ID associated with a home location.
        /// </summary>
        /// <param name="homeDomain">Domain of the home location.</param>
        /// <param name="homeLocation">Home location of the vial.</param>
        /// <param name="allocateNewIfNone">Whether to allocate a new vial ID if there is none.</param>
        /// <returns>The vial ID.</returns>
        public byte GetVialID(VialLocationDomainSelector homeDomain, byte homeLocation, bool allocateNewIfNone)
        {
            GetVialIDRequestArgs reqArgs = new GetVialIDRequestArgs();
            reqArgs.AllocateNewIfNone = allocateNewIfNone;
            reqArgs.Domain = homeDomain;
            reqArgs.Location = homeLocation;
            HSAccessor<GetVialIDRequestArgs, byte> accessHS = new HSAccessor<GetVialIDRequestArgs, byte>(Client.GetVialID, this);
            return accessHS.AccessHS(LicenseKey, reqArgs);
        }
 
        /// <summary>
        /// Accesses the XML documentation supplied about the GC webservice instance.
        /// </summary>
        public string ServiceMetadataXML
        {
            get
            {
                // The WSDL text is downloaded once and cached. An empty download result leaves the
                // cache empty, so the next read downloads it again.
                if (string.IsNullOrEmpty(m_serviceMetadataXML))
                {
                    using (WebClient client = new WebClient())
                    {
                        string credential = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("Example Vendor:LICENSE-KEY-PLACEHOLDER"));

                        // The default proxy is bypassed, so the request goes straight to the
                        // instrument.
                        client.Proxy = GlobalProxySelection.GetEmptyWebProxy();

                        client.BaseAddress = m_targetUri.ToString();

                        client.Headers.Add(HttpRequestHeader.Authorization, "Basic " + credential);
                        // "?WSDL" is appended to BaseAddress, which is the instrument URI.
                        m_serviceMetadataXML = client.DownloadString("?WSDL");
                    }
                }
                return m_serviceMetadataXML;
            }
        }

        /// <summary>
        /// Information about the instrument available as an XML document.
        /// </summary>
        public ServiceMetadata ServiceMetadata
        {
            get
            {
                // This is parsed once from ServiceMetadataXML and cached for the life of the
                // connection.
                if (m_serviceMetadata == null)
                    m_serviceMetadata = new ServiceMetadata(ServiceMetadataXML);
                return m_serviceMetadata;
            }
        }

        /// <summary>
        /// SerialNumber Version 3.00.
        /// </summary>
        public string SerialNumber
        {
            get
            {
                HSAccessor<object,string> accessHS = new HSAccessor<object, string>(Client.GetSerialNumber, this);
                return accessHS.AccessHS(LicenseKey,null);
            }
            set
            {
                HSAccessor<string, object> accessHS = new HSAccessor<string,object>(Client.SetSerialNumber, this);
                accessHS.AccessHS(LicenseKey, value);
            }
        }

        /// <summary>
        /// Return the leaktest status.
        /// </summary>
        /// <returns>Status</returns>
        public VialLeakTestStatus VialLeakTestStatus
        {
            get
            {
                HSAccessor<object, VialLeakTestStatus> accessHS = new HSAccessor<object, VialLeakTestStatus>(Client.GetVialLeakTestStatus, this);
                return accessHS.AccessHS(this.LicenseKey, null);
            }
        }

        /// <summary>
        /// Start a leaktest for a particular part (A or B) of the current sequence.
        /// </summary>
        /// <param name="part">Part A or part B of the current sequence.</param>
        public void StartVialLeakTest(uint part)
        {
            HSAccessor<uint, object> accessHS = new HSAccessor<uint, object>(Client.StartVialLeakTest, this);
            accessHS.AccessHS(this.LicenseKey, part);
        }

        /// <summary>
        /// Utility method to read back the manufacturing date, which may be undefined.
        /// </summary>
        /// <param name="when">Where to store the date.</param>
        /// <returns>Boolean value indicating "Date is defined" as TRUE, else FALSE.</returns>
        public bool GetManufacturingDate(out DateTime when)
        {
            HSAccessor<object, GetManufacturingDateResponseArgs> accessHS = new HSAccessor<object, GetManufacturingDateResponseArgs>(Client.GetManufacturingDate, this);
            GetManufacturingDateResponseArgs response = accessHS.AccessHS(LicenseKey, null);
            // When the instrument reports no date, when is DateTime.MinValue and the result is
            // false.
            if (response.ManufacturingDateSpecified)
            {
                when = response.ManufacturingDate;
                return true;
            }
            when = DateTime.MinValue;
            return false;
        }

        /// <summary>
        /// Manufacturing date
        /// 
        /// Version 3.00
        /// </summary>
        public DateTime ManufacturingDate
        {
            get
            {
                DateTime dt;
                if (GetManufacturingDate(out dt))
                    return dt;
                // The property form turns an undefined date into an exception; use
                // GetManufacturingDate to test for it.
                throw new InvalidOperationException("Manfacturing date is UNDEFINED");
            }
            set
            {
                HSAccessor<DateTime, object> accessHS = new HSAccessor<DateTime, object>(Client.SetManufacturingDate, this);
                accessHS.AccessHS(LicenseKey, value);
            }
        }

        /// <summary>
        /// Obtain ownership status of the last attempt to access instrument services.
        /// </summary>
        /// <returns>Owner</returns>
        public string ConfirmLicense()
        {
            // m_client is checked before Client is used, so these calls never open a connection on
            // their own. The caller must connect first.
            if (m_client == null)
                throw new InvalidOperationException("Connection is not open");
            HSAccessor<object, Owner> accessHS = new HSAccessor<object, Owner>(Client.ConfirmLicense, this);
            return XML<Owner>.Serialize(accessHS.AccessHS(LicenseKey, null));
        }

        /// <summary>
        /// Send an instrument specific command to another device.
        /// 
        /// The command string must conform to the protocol the target device uses.
        /// You will need to consult with the operating manual of the device you 
        /// wish to communicate in order to understand the command and response protocol.
        /// </summary>
        /// <param name="xmlPassThroughCommandArgs">Command parameters</param>
        /// <returns>Command result parameters</returns>
        public string PassThroughCommand(string xmlPassThroughCommandArgs)
        {
            if (m_client == null)
                throw new InvalidOperationException("Connection is not open");
            HSAccessor<PassThroughCommandRequestArgs, PassThroughCommandResponseArgs> accessHS = new HSAccessor<PassThroughCommandRequestArgs, PassThroughCommandResponseArgs>(Client.PassThroughCommand, this);
            return XML<PassThroughCommandResponseArgs>.Serialize(accessHS.AccessHS(LicenseKey, XML<PassThroughCommandRequestArgs>.Deserialize(xmlPassThroughCommandArgs)));
        }

        /// <summary>
        /// Ask the instrument to reboot.
        /// </summary>
        /// <param name="xmlRebootRequestArgs">Reboot request arguments as XML.</param>
        public void Reboot(string xmlRebootRequestArgs)
        {
            if (m_client == null)
                throw new InvalidOperationException("Connection is not open");
            // This call bypasses HSAccessor. A fault or timeout here reaches the caller directly,
            // with no reconnect or close handling.
            m_client.Reboot(m_requestHeader, XML<RebootRequestArgs>.Deserialize(xmlRebootRequestArgs));
        }

        /// <summary>
        /// Release license
        /// </summary>
        public void ReleaseLicense()
        {
            // In case ReleaseLicense is called twice in a row
            //  Before the second ReleaseLicense, the m_client is assigned null and the m_requestHeader is set to null
            // But in the second Close, The m_client is null and the m_requestHeader is not null
            if (!string.IsNullOrEmpty(m_requestHeader))
            {
                if (m_client == null)
                    throw new InvalidOperationException("Connection is not open");
                m_client.ReleaseLicense(m_requestHeader, null);
                m_requestHeader = null;
            }
        }

        /// <summary>
        /// Request ownership of the instrument, if this connection is not already the owner.
        /// When the request is granted, the current license is released and replaced by the owner license.
        /// </summary>
		/// <param name="bChallenge">Whether to challenge the owner</param>
		/// <param name="bSynchronous">Whether the request is synchronous</param>
		/// <param name="timeout">Requested license duration</param>
        public void RequestOwnership(bool bChallenge, bool bSynchronous, TimeSpan timeout)
        {
			RequestOwnership(ClientName, bChallenge, bSynchronous, timeout);
		}
		public void RequestOwnership(string requestor, bool bChallenge, bool bSynchronous, TimeSpan timeout)
		{
			// Nothing is sent when this connection already counts as owner.
			if (IsOwner == false)
			{
				// Gather some license request options and submit the request for ownership of the instrument.
				LicenseRequestArgs lrArgs = new LicenseRequestArgs();
				lrArgs.Challenge = bChallenge;
				lrArgs.PrivilegeLevel = PrivilegeLevel.OWNER;
				lrArgs.Synchronous = bSynchronous;
				lrArgs.Duration = (uint) timeout.TotalSeconds;
				lrArgs.RequestorName = requestor;

				// m_client is used directly, so this method needs a connection that already
				// exists; it does not trigger Connect.
				RequestLicenseResponse resp = m_client.RequestLicense(string.Empty, lrArgs);
				if (!string.IsNullOrEmpty(resp.LicenseKey))
				{
					// If the license request was granted just sync some local variables for recordkeeping
					m_licenseRequestArgs.Challenge = lrArgs.Challenge;
					m_licenseRequestArgs.PrivilegeLevel = lrArgs.PrivilegeLevel;
					m_licenseRequestArgs.Synchronous = lrArgs.Synchronous;
					m_licenseRequestArgs.Duration = lrArgs.Duration;
					// The previous license is released only after the owner license has been
					// granted. A refused request therefore leaves the existing USER session
					// intact.
					if (!string.IsNullOrEmpty(m_requestHeader))
					{
						m_client.ReleaseLicense(m_requestHeader, null);
						m_requestHeader = string.Empty;
					}
					m_requestHeader = resp.LicenseKey;
					m_lastValidOwnerLicenseKey = resp.LicenseKey;
				}

				// This is the same crossed-wires case as in Connect. If the instrument already
				// names this process as owner, the last owner key is reused and the OWNER level is
				// restored.
				if (ClientName == resp.OwnerName) // ack!! (crossed wires)
				{
					m_licenseRequestArgs.PrivilegeLevel = PrivilegeLevel.OWNER;
					m_requestHeader = m_lastValidOwnerLicenseKey;
				}
				m_ownerName = resp.OwnerName;
			}
		}

        /// <summary>
        /// Release ownership means that a connection no longer has administrative responsibility
        /// and that another one may be able to confirm ownership. The connection continues with a USER license.
        /// </summary>
        public void ReleaseOwnership()
        {
            if (IsOwner)
            {
                // The owner license is given up first. A USER license is then requested with the
                // cached options.
                ReleaseLicense();
                m_licenseRequestArgs.PrivilegeLevel = PrivilegeLevel.USER;
                // Duration 0 is sent as part of the USER license request.
                m_licenseRequestArgs.Duration = 0;
                RequestLicenseResponse resp = m_client.RequestLicense(string.Empty, m_licenseRequestArgs);
                // A refused USER request stores an empty key. IsConnected then reports false, and
                // the next access through Client or LicenseKey reconnects.
                m_requestHeader = resp.LicenseKey;
                m_ownerName = resp.OwnerName;
            }
        }

        /// <summary>
        /// Session management is provided as a means to ensure that meaningful connections "don't just go away."
        /// Clients should maintain sessions by keeping track of the expiration time of their active session.
        /// If applications on the client machine do not renew the session prior to the end, subsequent operations
        /// will respond with a SOAP fault.
        /// 
        /// An approximate rule of thumb for renewal might be set to a number like 90% of the total time allotted.
        /// </summary>
        /// <param name="tsDuration">Client side session expiration time as a relative delta from the instant that client request went out.</param>
        public void RenewLicense(TimeSpan tsDuration)
        {
            // This also bypasses HSAccessor. The duration is truncated to whole seconds.
            Client.RenewLicense(m_requestHeader, (uint)tsDuration.TotalSeconds);
        }

        /// <summary>
        /// Start the sequence identified by a storage domain and ID.
        /// </summary>
        /// <param name="which">The sequence found at a particular domain and ID.</param>
        public void StartSequence(StorageUri which)
        {
            StorageObjectSelector selector = new StorageObjectSelector(which);
            HSAccessor<StorageObjectSelector, object> accessHS = new HSAccessor<StorageObjectSelector, object>(Client.StartSequence, this);
            accessHS.AccessHS(LicenseKey, selector);
        }

        /// <summary>
        /// To clear a counter, one invokes the submission of a command with the one of the counter
        /// selectors as presented by "enum," in particular the COUNTER_SELECTORS arguments which constitute
        /// the input of the request.
        /// </summary>
        /// <param name="which"> Specific counter, or UNKNOWN for all</param>
        public void ClearCounter(CounterSelector which)
        {
            HSAccessor<CounterSelector, object> accessHS = new HSAccessor<CounterSelector, object>(Client.ClearCounter, this);
            accessHS.AccessHS(LicenseKey, which);
        }

        /// <summary>
        /// Clear each counter in the set.
        /// </summary>
        /// <param name="sel">Counters to clear.</param>
        public void ClearCounters(IEnumerable<CounterSelector> sel)
        {
            // Each selector is a separate request. If one fails, the selectors before it have
            // already been applied.
            foreach (CounterSelector s in sel)
                ClearCounter(s);
        }

        /// <summary>
        /// Reset a counter's value to zero.
        /// </summary>
        /// <param name="which">Specific counter, or UNKNOWN for all</param>
        public void ResetCounterValue(CounterSelector which)
        {
            HSAccessor<CounterSelector, object> accessHS = new HSAccessor<CounterSelector, object>(Client.ResetCounterValue, this);
            accessHS.AccessHS(LicenseKey, which);
        }

        /// <summary>
        /// Reset a counter's value to zero.
        /// </summary>
        /// <param name="sel">Specific counters to reset.</param>
        public void ResetCounterValues(IEnumerable<CounterSelector> sel)
        {
            foreach (CounterSelector s in sel)
                ResetCounterValue(s);
        }

        /// <summary>
        /// Reset a counter's threshold value.
        /// </summary>
        /// <param name="which">Specific counter, or UNKNOWN for all</param>
        public void ResetCounterThreshold(CounterSelector which)
        {
            HSAccessor<CounterSelector, object> accessHS = new HSAccessor<CounterSelector, object>(Client.ResetCounterThreshold, this);
            accessHS.AccessHS(LicenseKey, which);
        }

        /// <summary>
        /// Reset a counter's threshold value for each item in the set.
        /// </summary>
        /// <param name="sel">Counters to reset.</param>
        public void ResetCounterThresholds(IEnumerable<CounterSelector> sel)
        {
            foreach (CounterSelector s in sel)
                ResetCounterThreshold(s);
        }

        /// <summary>
        /// Set a counter threshold as a count.
        /// </summary>
        /// <param name="which">System Number of Injections, Method Number of Injections, or Vial Number counter</param>
        /// <param name="value">Value at which to set the threshold.</param>
        public void SetCounterThreshold(CounterSelector which, uint value)
        {
            //Get request arg object
            SetCounterThresholdRequestArgs reqArgs = new SetCounterThresholdRequestArgs();
            //One counter per request(excluding 'ALL')
            reqArgs.Counter = new CounterSelector[]{which};
            // The Specified flag tells serialization to include Count. Exactly one of Count,
            // Duration or Time is flagged per request.
            reqArgs.CountSpecified = true;
            reqArgs.Count = value;
            HSAccessor<SetCounterThresholdRequestArgs, object> accessHS = new HSAccessor<SetCounterThresholdRequestArgs, object>(Client.SetCounterThreshold, this);
            accessHS.AccessHS(LicenseKey, reqArgs);
        }

        /// <summary>
        /// Set a counter threshold as a duration.
        /// </summary>
        /// <param name="which">System Run Time, Method Run Time, or Vial Run Time counter</param>
        /// <param name="value">Value at which to set the threshold.</param>
        public void SetCounterThreshold(CounterSelector which, TimeSpan value)
        {
            //Get request arg object
            SetCounterThresholdRequestArgs reqArgs = new SetCounterThresholdRequestArgs();
            //One counter per request (exluding 'ALL')
            reqArgs.Counter = new CounterSelector[] { which };
            reqArgs.DurationSpecified = true;
            // Whole seconds only; the fraction is truncated by the cast.
            reqArgs.Duration = (uint)value.TotalSeconds;
            HSAccessor<SetCounterThresholdRequestArgs, object> accessHS = new HSAccessor<SetCounterThresholdRequestArgs, object>(Client.SetCounterThreshold, this);
            accessHS.AccessHS(LicenseKey, reqArgs);
        }

        /// <summary>
        /// Set a counter threshold as a point in time.
        /// </summary>
        /// <param name="which">Counter whose threshold should be set.</param>
        /// <param name="value">Value at which to set the threshold.</param>
        public void SetCounterThreshold(CounterSelector which, DateTime value)
        {
            //Get request arg object
            SetCounterThresholdRequestArgs reqArgs = new SetCounterThresholdRequestArgs();
            //One counter per request(exluding 'ALL')
            reqArgs.Counter = new CounterSelector[] { which };
            reqArgs.TimeSpecified = true;
            reqArgs.Time = value;
            HSAccessor<SetCounterThresholdRequestArgs, object> accessHS = new HSAccessor<SetCounterThresholdRequestArgs, object>(Client.SetCounterThreshold, this);
            accessHS.AccessHS(LicenseKey, reqArgs);
        }

        /// <summary>
        /// Set the threshold for each of items in the set.
        /// </summary>
        /// <param name="sel">Counters whos threshold should be set.</param>
        /// <param name="value">Value at which to set the thresholds.</param>
        public void SetCounterThresholds(IEnumerable<CounterSelector> sel, uint value)
        {
            foreach (CounterSelector s in sel)
                SetCounterThreshold(s, value);
        }

        /// <summary>
        /// Set the threshold for each of items in the set.
        /// </summary>
        /// <param name="sel">Counters whos threshold should be set.</param>
        /// <param name="value">Value at which to set the thresholds.</param>
        public void SetCounterThresholds(IEnumerable<CounterSelector> sel, TimeSpan value)
        {
            foreach (CounterSelector s in sel)
                SetCounterThreshold(s, value);
        }

        /// <summary>
        /// Set the threshold for each of items in the set.
        /// </summary>
        /// <param name="sel">Counters whos threshold should be set.</param>
        /// <param name="value">Value at which to set the thresholds.</param>
        public void SetCounterThresholds(IEnumerable<CounterSelector> sel, DateTime value)
        {
            foreach (CounterSelector s in sel)
                SetCounterThreshold(s, value);
        }

        /// <summary>
        /// Call the correct SetCounterThreshold operation based on the type of the value object.
        /// </summary>
        /// <param name="sel">Counters whos thresholds should be set.</param>
        /// <param name="value">Value at which to set the thresholds.</param>
        public void SetCounterThresholds(IEnumerable<CounterSelector> sel, object value)
        {
            foreach (CounterSelector s in sel)
            {
                // The threshold kind is chosen by the exact runtime type. Anything other than
                // DateTime or TimeSpan is unboxed as uint, so a boxed int throws
                // InvalidCastException and a null value throws NullReferenceException.
                if (value.GetType() == typeof(DateTime))
                    SetCounterThreshold(s, (DateTime)value);
                else if (value.GetType() == typeof(TimeSpan))
                    SetCounterThreshold(s, (TimeSpan)value);
                else
                    SetCounterThreshold(s, (uint)value);
            }
        }
		/// <summary>
		/// Set the data acquisition parameters for move data of an axis.
		/// </summary>
		/// <param name="axis">Axis to acquire move data for.</param>
		/// <param name="dataRate">Acquisition data rate.</param>
		/// <param name="size">Acquisition size.</param>
        public void SetMoveDataAcquisitionParams(MoveDataAxis axis, int dataRate, int size)
        {
            SetMoveDataAcquisitionRequestArgs reqArgs = new SetMoveDataAcquisitionRequestArgs();
            reqArgs.Axis = axis;
            reqArgs.DataRate = dataRate;
            reqArgs.Size = size;
            HSAccessor<SetMoveDataAcquisitionRequestArgs, object> accessHS = new HSAccessor<SetMoveDataAcquisitionRequestArgs, object>(Client.SetMoveDataAcquisition, this);
            accessHS.AccessHS(LicenseKey, reqArgs);
        }

        #region IDisposable Members

        /// <summary>
        /// Close the connection
        /// </summary>
        public void Dispose()
        {
            // Dispose is the same as Close: it releases the license, stops events and drops the
            // channel.
            Close();
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Utility class that handles some low level mechanics of access to WSDL handlers. Provides a thread lock safe synchronized
        /// invocation or the web service call, while being agnostic with respect to whatever arguments signature it has.
        /// If the target method returns a void to indicate "OK," then this casts nulls for the return value.
        /// This implementation additionally provides a means to automatically recover from an invalid license by reconnecting,
        /// and closes the connection on timeouts or an unreachable endpoint.
        /// </summary>
        /// <typeparam name="TRequest">The WSDL Request</typeparam>
        /// <typeparam name="TResponse">The WSDL Response</typeparam>
        internal class HSAccessor<TRequest, TResponse>
        {
            /// <summary>
            /// Delegate interface into generated service proxy.
            /// </summary>
            /// <param name="license">Security header text identifying the level, session, etc.</param>
            /// <param name="request">WSDL request structure.</param>
            /// <returns>TResponse (if applicable)</returns>
            internal delegate TResponse AccessorDelegate(string license, TRequest request);

            /// <summary>
            /// WSDL method to call
            /// </summary>
            private AccessorDelegate m_wsdlMethod;

            /// <summary>
            /// Current connection
            /// </summary>
            private LanteNorConnection m_connection;

			/// <summary>
			/// Caller should use another version of the constructor. This is merely to prevent stupid usage.
			/// </summary>
			private HSAccessor()
            {
            }

            /// <summary>
            /// Instantiate and initialize with the web service method to call and the connection it belongs to.
            /// </summary>
            /// <param name="wsdlmethod">Web service method to call.</param>
            /// <param name="connection">Connection the call belongs to.</param>
            internal HSAccessor(AccessorDelegate wsdlmethod, LanteNorConnection connection)
            {
                this.m_wsdlMethod = wsdlmethod;
                this.m_connection = connection;
            }

            /// <summary>
            /// Access the web service.
            /// </summary>
            /// <param name="License">Previously obtained licensing information.</param>
            /// <param name="reqArgs">The web service request parameter block.</param> 
            /// <returns>A null value or whatever the web service returned as a response value.</returns>
            internal TResponse AccessHS(string License, TRequest reqArgs)
            {
                // This value is what the timeout and endpoint handlers return, so it must stay
                // default(TResponse).
                TResponse tr = default(TResponse);
                try
                {
                    // Every web service call made through this connection is serialized on the
                    // connection object. Two threads sharing one connection never have requests in
                    // flight at the same time.
                    lock (m_connection)
                    {
                        tr = m_wsdlMethod(License, reqArgs);
                    }
                    return tr;
                }
                catch (FaultException fe)
                {
                    // A fault whose message starts with "15" is treated as an invalid license. The
                    // connection reconnects, and the call is retried once outside the lock. If the
                    // retry fails, its exception reaches the caller. Any other fault is rethrown
                    // unchanged.
                    if (!string.IsNullOrEmpty(fe.Message) && fe.Message.Length >= 2 && fe.Message.Substring(0, 2) == "15") // invalid license
                    {
                        m_connection.Reconnect();
                        // The retry sends the key that Reconnect obtained.
                        return m_wsdlMethod(m_connection.LicenseKey, reqArgs);
                    }
                    else
                        throw;
                }
                catch (TimeoutException)
                {
                    // On a timeout or an unreachable endpoint the connection is torn down and
                    // default(TResponse) is returned instead of throwing. That is null for
                    // reference types and 0/false for value types. Callers that read fields of the
                    // response, such as response.Revision, then fail with a
                    // NullReferenceException.
                    m_connection.HandleDisconnected(this, null);
                    m_connection.Close();
                    return tr;
                }
                catch (EndpointNotFoundException)
                {
                    m_connection.HandleDisconnected(this, null);
                    m_connection.Close();
                    return tr;
                }
            }
        }

        #region ProtocolVersion2 Methods
		/// <summary>
		/// Obtain the event subscribers registered with the GC.
		/// </summary>
		public EventSubscribers EventSubscribers
		{
			get
			{
				// This bypasses HSAccessor and uses the header as it stands, which may be empty if
				// no license has been obtained.
				return new EventSubscribers(Client.GetEventSubscribers(m_requestHeader, null));
			}
		}
		/// <summary>
        /// ### AuxMethods-v2.04 ###
        /// Enable or disable the GC keyboard, which is necessary if you're implementing a keyboard dialog at the 
        /// remote workstation interface.
        /// </summary>
        /// <param name="state">On or Off</param>
        public void SetKeyboardLock(OnOffState state)
        {
            HSAccessor<OnOffState, object> accessHS = new HSAccessor<OnOffState, object>(Client.SetKeyboardLock, this);
            accessHS.AccessHS(LicenseKey, state);
        }

        /// <summary>
        /// ### AuxMethods-v2.04 ###
        /// Obtain a snapshot of the keyboard lock state.
        /// </summary>
        /// <returns>State of the lock/unlock condition</returns>
        public OnOffState GetKeyboardLock()
        {
            HSAccessor<object, OnOffState> accessHS = new HSAccessor<object, OnOffState>(Client.GetKeyboardLock, this);
            return accessHS.AccessHS(LicenseKey, null);
        }

        /// <summary>
        /// ### AuxMethods-v2.04 ###
        /// Resume the current sequence after it was paused.
        /// </summary>
        public void ResumeSequence()
        {
            HSAccessor<object, object> accessHS = new HSAccessor<object, object>(Client.ResumeCurrentSequence, this);
            accessHS.AccessHS(LicenseKey, null);
        }

        /// <summary>
        /// ### AuxMethods-v2.04 ###
        /// Plays keystrokes, emulating KeyPressEvents such from the GC front panel.
        /// </summary>
        /// <param name="keystrokes">Ordered list of keystrokes</param>
        public void PlayKeystrokes(System.Collections.Generic.List<KeystrokeSelector> keystrokes)
        {
            PlayKeystrokesRequestArgs reqArgs = new PlayKeystrokesRequestArgs();
            // A null list throws before any request is sent. The keys are sent in list order.
            reqArgs.Keys = keystrokes.ToArray();
            HSAccessor<PlayKeystrokesRequestArgs, object> accessHS = new HSAccessor<PlayKeystrokesRequestArgs, object>(Client.PlayKeystrokes, this);
            accessHS.AccessHS(LicenseKey, reqArgs);
        }

        /// <summary>
        /// ### AuxMethods-v2.04 ###
        /// Stop a sequence and indicate the objective so the system state can be assessed at a later time.
        /// </summary>
        /// <param name="mode">Way the user stopped the sequence or the Service stopped the sequence at user's request.</param>
        public void StopSequence(SequenceStopMode mode)
        {
            HSAccessor<SequenceStopMode, object> accessHS = new HSAccessor<SequenceStopMode, object>(Client.StopCurrentSequence, this);
            accessHS.AccessHS(LicenseKey, mode);
        }

        /// <summary>
        /// ### AuxMethods-v2.04 ###
        /// Pause the current sequence.
        /// </summary>
        /// <param name="unlockKeyboard">If you are writing a remote control client, in which
        /// you want to trap and/or re-transmit KeyPress events, then you probably
        /// want to leave the keyboard unlocked.</param>
        public void PauseSequence(Boolean unlockKeyboard)
        {
            PauseCurrentSequenceRequestArgs reqArgs = new PauseCurrentSequenceRequestArgs();
            // The flag is forwarded as given. Leaving the keyboard unlocked lets front-panel key
            // presses continue to arrive as KeyPress events.
            reqArgs.UnlockKeyboard = unlockKeyboard;
            HSAccessor<PauseCurrentSequenceRequestArgs, object> accessHS = new HSAccessor<PauseCurrentSequenceRequestArgs, object>(Client.PauseCurrentSequence, this);
            accessHS.AccessHS(LicenseKey, reqArgs);
        }

        /// <summary>
        /// ### AuxMethods-v2.04 ###
        /// Send a command to another device through the pass through interface.
        /// </summary>
        /// <param name="licenseKey">Not used; the connection's current license key is sent.</param>
        /// <param name="target">Device to receive a command.</param>
        /// <param name="transactionID">Pass through transaction id. It is up to the client to make them distinct for each request.</param>
        /// <param name="command">The command message</param>
        /// <returns>PassThroughCommandResponseArgs - device response</returns>
        public PassThroughCommandResponseArgs PassThroughCommand(string licenseKey, string target, string transactionID, string command)
        {
            PassThroughCommandRequestArgs reqArgs = new PassThroughCommandRequestArgs();
            reqArgs.Target = target;
            reqArgs.TransactionID = transactionID;
            reqArgs.Value = command;
            HSAccessor<PassThroughCommandRequestArgs, PassThroughCommandResponseArgs> accessHS = new HSAccessor<PassThroughCommandRequestArgs, PassThroughCommandResponseArgs>(Client.PassThroughCommand, this);
            return accessHS.AccessHS(LicenseKey, reqArgs);

        }
        /// <summary>
        /// ### AuxMethods-v2.04 ###
        /// Provide the current log of events which have taken place on the instrument.
        /// Clients should check the EventSequence member of the EventLogEntry to prevent duplicate logging.
        /// </summary>
        /// <returns>A collection of all the events available.</returns>
        public EventLog EventLog
        {
            get
            {
                HSAccessor<object, EventLogEntry[]> accessHS = new HSAccessor<object, EventLogEntry[]>(Client.GetEventLog, this);
                return new EventLog(accessHS.AccessHS(LicenseKey, null));
            }
        }

        /// <summary>
        /// ### AuxMethods-v2.04 ###
        /// Run log, Historical archive. Modelled in basic form as a log of sample sequences.
        /// </summary>
        /// <returns>The Run log history</returns>
        public SequenceLog SequenceLog
        {
            get
            {
                HSAccessor<object, SequenceLog> accessHS = new HSAccessor<object, SequenceLog>(Client.GetSequenceLog, this);
                return accessHS.AccessHS(LicenseKey, null);
            }
        }

        /// <summary>
        /// ### AuxMethods-v2.04 ###
        /// Obtain the GC maintenance log.
        /// </summary>
        public MaintenanceLog MaintenanceLog
        {
            get
            {
                HSAccessor<object, MaintenanceLogEntry[]> accessHS = new HSAccessor<object, MaintenanceLogEntry[]>(Client.GetMaintenanceLog, this);
                // The maintenance log entries are wrapped in a new MaintenanceLog object. The call
                // returns null for Item after a timeout.
                return new MaintenanceLog() { Item = accessHS.AccessHS(LicenseKey, null) };
            }
        }

        /// <summary>
        /// ### AuxMethods-v2.04 ### 
        /// Obtain the text currently displayed on the GC or ALS readout panels. The local lines are the
        /// current GC front panel readout text, while the remote lines are those that may be actively 
        /// overlaid for display while the GC is under computer control.
        /// </summary>
        public DisplayLines LocalDisplayLines
        {
            get
            {
                HSAccessor<object, DisplayLines> accessHS = new HSAccessor<object, DisplayLines>(Client.GetLocalDisplayLines, this);
                return accessHS.AccessHS(LicenseKey, null);
            }
        }

        /// <summary>
        /// ### AuxMethods-v2.04 ### 
        /// Obtain the text currently displayed on the GC or ALS readout panels. The local lines are the,
        /// current GC front panel readout text, while the remote lines are those that may be actively 
        /// overlaid for display while the GC is under computer control.
        /// </summary>
        public DisplayLines RemoteDisplayLines
        {
            get
            {
                HSAccessor<object, DisplayLines> accessHS = new HSAccessor<object, DisplayLines>(Client.GetRemoteDisplayLines, this);
                return accessHS.AccessHS(LicenseKey, null);
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException();
                HSAccessor<DisplayLines, object> accessHS = new HSAccessor<DisplayLines, object>(Client.SetRemoteDisplayLines, this);
                accessHS.AccessHS(LicenseKey, value);
            }
        }


        #endregion

        #region ProtocolVersion3 Methods

        /// <summary>
        /// ### InstrumentEvents-v3.10 ###
        /// Obtain the URI of the Event Receiver associated with the client computer's call to Connect().
        /// </summary>
        public Uri EventReceiverUri
        {
            get
            {
                // Connect runs first, so the event receiver, and with it the URI, exists before
                // the value is returned.
                Connect();
                return this.m_eventReceiverUri;
            }
        }

        /// <summary>
        /// ### DisplayMode-v3.10 ###
        /// Read back the current display mode or fix it to a consistent value.
        /// </summary>
        public DisplayMode DisplayMode
        {
            get
            {
                HSAccessor<object, DisplayMode> accessHS = new HSAccessor<object, DisplayMode>(Client.GetDisplayMode, this);
                return accessHS.AccessHS(LicenseKey, null);
            }
            set
            {
                HSAccessor<DisplayMode, object> accessHS = new HSAccessor<DisplayMode, object>(Client.SetDisplayMode, this);
                accessHS.AccessHS(LicenseKey, value);
            }
        }

        #endregion

        #region Extra

        /// <summary>
        /// Return true if this connection is the GC Owner.
        /// </summary>
        public bool IsOwner
        {
            get
            {
                // Ownership requires both the OWNER level in the cached options and a currently
                // held license.
                if (m_licenseRequestArgs.PrivilegeLevel == PrivilegeLevel.OWNER && this.IsConnected)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// Return true if this connection is active/authorized.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                // Holding a non-empty license key is the only test of being connected; the channel
                // state is not checked.
                return !string.IsNullOrEmpty(m_requestHeader);
            }
        }

        /// <summary>
        /// Difference in time between when server message reception occurs and when this application handles it.
        /// </summary>
        public TimeSpan ReceiveTimeout
        {
            get
            {
                // The timeout properties need an existing channel and never create one. Before the
                // first connect, and after Close, they throw.
                if (m_client == null)
                    throw new InvalidOperationException();
                return m_client.Endpoint.Binding.ReceiveTimeout;
            }
            set
            {
                if (m_client == null)
                    throw new InvalidOperationException();
                m_client.Endpoint.Binding.ReceiveTimeout = value;
            }
        }

        /// <summary>
        /// The difference in time between when this client wants to send a request, and when the request is serialized into message.
        /// </summary>
        public TimeSpan SendTimeout
        {
            get
            {
                if (m_client == null)
                    throw new InvalidOperationException();
                return m_client.Endpoint.Binding.SendTimeout;
            }
            set
            {
                if (m_client == null)
                    throw new InvalidOperationException();
                m_client.Endpoint.Binding.SendTimeout = value;
            }
        }

        /// <summary>
        /// The maximum amount of time for a request-response cycle to finish.
        /// </summary>
        public TimeSpan OperationTimeout
        {
            get
            {
                if (m_client == null)
                    throw new InvalidOperationException();
                return m_client.InnerChannel.OperationTimeout;
            }
            set
            {
                if (m_client == null)
                    throw new InvalidOperationException();
                m_client.InnerChannel.OperationTimeout = value;
            }
        }

        /// <summary>
        /// The maximum amount of time for a connection close to complete.
        /// </summary>
        public TimeSpan CloseTimeout
        {
            get
            {
                if (m_client == null)
                    throw new InvalidOperationException();
                return m_client.Endpoint.Binding.CloseTimeout;
            }
            set
            {
                if (m_client == null)
                    throw new InvalidOperationException();
                m_client.Endpoint.Binding.CloseTimeout = value;
            }
        }

        /// <summary>
        /// The maximum amount of time for a connection open to complete.
        /// </summary>
        public TimeSpan OpenTimeout
        {
            get
            {
                if (m_client == null)
                    throw new InvalidOperationException();
                return m_client.Endpoint.Binding.OpenTimeout;
            }
            set
            {
                if (m_client == null)
                    throw new InvalidOperationException();
                m_client.Endpoint.Binding.OpenTimeout = value;
            }
        }

        /// <summary>
        /// Subscribe to a set of events.
        /// </summary>
        /// <param name="events">Events to subscribe to</param>
        public void SubscribeToEvents(params EventSelector[] events)
        {
            SubscribeToEventsRequestArgs reqArgs = new SubscribeToEventsRequestArgs();
            reqArgs.Select = events;
            // The instrument pushes events to this URI. Each subscription therefore depends on the
            // event receiver having started in Connect.
            reqArgs.TargetURI = this.EventReceiverUri.ToString();
            HSAccessor<SubscribeToEventsRequestArgs, object> accessHS = new HSAccessor<SubscribeToEventsRequestArgs, object>(Client.SubscribeToEvents, this);
            accessHS.AccessHS(LicenseKey, reqArgs);
        }

        /// <summary>
        /// Subscribe to a set of events.
        /// </summary>
        /// <param name="events">Events to subscribe to</param>
        public void SubscribeToEvents2(params EventSelector2[] events)
        {
            SubscribeToEvents2RequestArgs reqArgs = new SubscribeToEvents2RequestArgs();
            reqArgs.Select = events;
            reqArgs.TargetURI = this.EventReceiverUri.ToString();
            HSAccessor<SubscribeToEvents2RequestArgs, object> accessHS = new HSAccessor<SubscribeToEvents2RequestArgs, object>(Client.SubscribeToEvents2, this);
            accessHS.AccessHS(LicenseKey, reqArgs);
        }

        /// <summary>
        /// Subscribe to subset of all events.
        /// </summary>
        public void SubscribeToEvents3()
        {
            SubscribeToEvents3RequestArgs reqArgs = new SubscribeToEvents3RequestArgs();
            reqArgs.TargetURI = this.EventReceiverUri.ToString();
            HSAccessor<SubscribeToEvents3RequestArgs, object> accessHS = new HSAccessor<SubscribeToEvents3RequestArgs, object>(Client.SubscribeToEvents3, this);
            accessHS.AccessHS(LicenseKey, reqArgs);
        }

        /// <summary>
        /// Unsubscribe from a set of events.
        /// </summary>
        /// <param name="events">Events to unsubscribe from</param>
        public void UnsubscribeFromEvents(params EventSelector[] events)
        {
            UnsubscribeFromEventsRequestArgs reqArgs = new UnsubscribeFromEventsRequestArgs();
            reqArgs.Select = events;
            reqArgs.TargetURI = this.EventReceiverUri.ToString();
            HSAccessor<UnsubscribeFromEventsRequestArgs, object> accessHS = new HSAccessor<UnsubscribeFromEventsRequestArgs, object>(Client.UnsubscribeFromEvents, this);
            accessHS.AccessHS(LicenseKey, reqArgs);
        }

        /// <summary>
        /// Unsubscribe from a set of events.
        /// </summary>
        /// <param name="events">Events to unsubscribe from</param>
        public void UnsubscribeFromEvents2(params EventSelector2[] events)
        {
            UnsubscribeFromEvents2RequestArgs reqArgs = new UnsubscribeFromEvents2RequestArgs();
            reqArgs.Select = events;
            reqArgs.TargetURI = this.EventReceiverUri.ToString();
            HSAccessor<UnsubscribeFromEvents2RequestArgs, object> accessHS = new HSAccessor<UnsubscribeFromEvents2RequestArgs, object>(Client.UnsubscribeFromEvents2, this);
            accessHS.AccessHS(LicenseKey, reqArgs);
        }

        /// <summary>
        /// Unsubscribe from all events.
        /// </summary>
        public void UnsubscribeFromEvents3()
        {
            UnsubscribeFromEvents3RequestArgs reqArgs = new UnsubscribeFromEvents3RequestArgs();
            reqArgs.TargetURI = this.EventReceiverUri.ToString();
            HSAccessor<UnsubscribeFromEvents3RequestArgs, object> accessHS = new HSAccessor<UnsubscribeFromEvents3RequestArgs, object>(Client.UnsubscribeFromEvents3, this);
            accessHS.AccessHS(LicenseKey, reqArgs);
        }

        /// <summary>
        /// Subscribe to all events which indicate test results.
        /// </summary>
        public void SubscribeToTestEvents()
        {
            // The same five test selectors are used for subscribe and unsubscribe, so the two
            // calls undo each other.
            EventSelector[] sels = new EventSelector[] { EventSelector.EndTestEvent, EventSelector.OvenTestEvent,
                EventSelector.PneumaticsTestEvent, EventSelector.StartTestEvent, EventSelector.TestZoneEvent };
            SubscribeToEvents(sels);
        }

        /// <summary>
        /// Unsubscribe to all events which indicate test results.
        /// </summary>
        public void UnsubscribeFromTestEvents()
        {
            EventSelector[] sels = new EventSelector[] { EventSelector.EndTestEvent, EventSelector.OvenTestEvent,
                EventSelector.PneumaticsTestEvent, EventSelector.StartTestEvent, EventSelector.TestZoneEvent };
            UnsubscribeFromEvents(sels);
        }
        #region ProtocolVersion5

        /// <summary>
        /// Read back the vial barcode at location 1 of the barcode reader.
        /// </summary>
        /// <returns>The barcode text.</returns>
        public string ReadVialBarcode()
        {
            BarcodeSymbology symbology = BarcodeSymbology.UNKNOWN;
            // This reads location 1 of the barcode reader with the symbology left unspecified and
            // no checksum. The symbology that was actually read is discarded.
            return ReadVialBarcode(VialLocationDomainSelector.BAR_CODE_READER, 1, ref symbology, false);
        }

        /// <summary>
        /// Read back the vial barcode at the given location.
        /// </summary>
        /// <param name="domain">VIAL_LOCATION_DOMAIN domain selector prefix phrase.</param>
        /// <param name="location">Desired location</param>
        /// <param name="symbology">Symbology to use; receives the symbology that was read.</param>
        /// <param name="useChecksum">Whether to use a checksum.</param>
        /// <returns>The bar-code text.</returns>
        public string ReadVialBarcode(VialLocationDomainSelector domain, byte location, ref BarcodeSymbology symbology, bool useChecksum)
        {
            ReadBarcodeRequestArgs reqArgs = new ReadBarcodeRequestArgs();
            reqArgs.Domain = domain;
            reqArgs.Location = location;
            reqArgs.Symbology = symbology;
            reqArgs.UseChecksum = useChecksum;
            HSAccessor<ReadBarcodeRequestArgs, ReadBarcodeResponseArgs> accessHS = new HSAccessor<ReadBarcodeRequestArgs, ReadBarcodeResponseArgs>(Client.ReadBarcode, this);
            ReadBarcodeResponseArgs response = accessHS.AccessHS(LicenseKey, reqArgs);
            // The caller's symbology variable is overwritten with the one the instrument reports.
            symbology = response.Symbology;
            return response.Barcode;
        }

        /// <summary>
        /// Put the GC to sleep.
        /// </summary>
        public void Sleep()
        {
            HSAccessor<SleepWakeState, object> accessHS = new HSAccessor<SleepWakeState, object>(Client.SetSleepWakeState, this);
            accessHS.AccessHS(LicenseKey, SleepWakeState.SWS_ASLEEP);
        }

        /// <summary>
        /// Wake the GC from sleep.
        /// </summary>
        public void Wake()
        {
            HSAccessor<SleepWakeState, object> accessHS = new HSAccessor<SleepWakeState, object>(Client.SetSleepWakeState, this);
            accessHS.AccessHS(LicenseKey, SleepWakeState.SWS_AWAKE);
        }

        /// <summary>
        /// Read back the GC communication settings.
        /// </summary>
        /// <returns>The communication information.</returns>
        public GCCommunicationInformation GetGCCommunicationInformation()
        {
            HSAccessor<object, GCCommunicationInformation> accessHS = new HSAccessor<object, GCCommunicationInformation>(Client.GetGCCommunicationInfo, this);
            return accessHS.AccessHS(LicenseKey, null);
        }

        /// <summary>
        /// Read back the GC information.
        /// </summary>
        /// <returns>The GC information.</returns>
        public GCInformation GetGCInformation()
        {
            HSAccessor<object, GCInformation> accessHS = new HSAccessor<object, GCInformation>(Client.GetGCInfo, this);
            return accessHS.AccessHS(LicenseKey, null);
        }

        /// <summary>
        /// The purpose is to indicate client preferences for the GC soap interface authentication
        /// parameters.
        /// </summary>
        /// <param name="info">A request to change the communication security policies.</param>
        public void SetGCCommunicationInformation(GCCommunicationInformation info)
        {
            HSAccessor<GCCommunicationInformation, object> accessHS = new HSAccessor<GCCommunicationInformation, object>(Client.SetGCCommunicationInfo, this);
            accessHS.AccessHS(LicenseKey, info);
        }

        /// <summary>
        /// Write the GC information.
        /// </summary>
        /// <param name="info">The GC information to set.</param>
        public void SetGCInformation(GCInformation info)
        {
            HSAccessor<GCInformation, object> accessHS = new HSAccessor<GCInformation, object>(Client.SetGCInfo, this);
            accessHS.AccessHS(LicenseKey, info);
        }

        /// <summary>
        /// Set the date and time on the instrument.
        /// </summary>
        /// <param name="time">Year, month, day, hour, minute, second object.</param>
        /// <returns>The time.</returns>
        public object SetClock(ClockDateTime time)
        {
            // This returns the value just assigned, not a value read back from the instrument.
            return this.ClockDateTime = time;
        }

        /// <summary>
        /// Read back the transfer line information.
        /// </summary>
        /// <returns>The transfer line information.</returns>
        public TransferLineInfo GetTransferLineInfo()
        {
            HSAccessor<object, TransferLineInfo> accessHS = new HSAccessor<object, TransferLineInfo>(Client.GetTransferLineInfo, this);
            return accessHS.AccessHS(LicenseKey, null);
        }

        /// <summary>
        /// Write the transfer line information.
        /// </summary>
        /// <param name="info">The transfer line information to set.</param>
        public void SetTransferLineInfo(TransferLineInfo info)
        {
            HSAccessor<TransferLineInfo, object> accessHS = new HSAccessor<TransferLineInfo, object>(Client.SetTransferLineInfo, this);
            accessHS.AccessHS(LicenseKey, info);
        }

        #endregion

        #endregion

        #endregion

    }
}
