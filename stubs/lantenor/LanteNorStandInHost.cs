// Stand-in for the gas chromatograph's SOAP service: hosts LanteNorService on 127.0.0.1 (see
// LanteNorService.cs). Tests start it in-process; Program starts it as a program.
using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using Agilent.Analytical.Drivers.LanteNor;

namespace LanteNorStandIn
{
    public class LanteNorStandInHost : IDisposable
    {
        private ServiceHost m_host;

        /// <param name="port">TCP port on 127.0.0.1; 0 picks a free one.</param>
        public LanteNorStandInHost(int port)
        {
            if (port == 0)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Uri = new Uri("http://127.0.0.1:" + port + "/LanteNor");
            Service = new LanteNorService();
        }

        /// <summary>Address of the service, for InstrumentUri.</summary>
        public Uri Uri { get; private set; }

        /// <summary>The service instance and its in-memory instrument state.</summary>
        public LanteNorService Service { get; private set; }

        public void Start()
        {
            m_host = new ServiceHost(Service, Uri);
            ServiceEndpoint endpoint = m_host.AddServiceEndpoint(typeof(LanteNor), new LanteNorBinding(), Uri);
            foreach (OperationDescription operation in endpoint.Contract.Operations)
                operation.Behaviors.Add(new EmptyPartsBehavior());
            ServiceDebugBehavior debug = m_host.Description.Behaviors.Find<ServiceDebugBehavior>();
            if (debug == null)
                m_host.Description.Behaviors.Add(debug = new ServiceDebugBehavior());
            // Keeps the text of the license fault ("15 ...") that the driver reacts to.
            debug.IncludeExceptionDetailInFaults = true;
            m_host.Open();
        }

        public void Dispose()
        {
            if (m_host == null)
                return;
            try { m_host.Close(TimeSpan.FromSeconds(1)); }
            catch (Exception) { m_host.Abort(); }
            m_host = null;
        }
    
        /// <summary>
        /// Mono's message formatter fails on a message part that is absent: the driver sends its
        /// object-typed request bodies as null, and a null reply part breaks the driver's side.
        /// Requests that fail so are built empty (the stand-in reads the license from the
        /// headers), and null reply parts are filled with empty values before they are sent.
        /// </summary>
        private class EmptyPartsBehavior : IOperationBehavior, IDispatchMessageFormatter
        {
            private IDispatchMessageFormatter m_inner;
            private Type m_requestType;

            public void AddBindingParameters(OperationDescription operationDescription, BindingParameterCollection bindingParameters) { }
            public void ApplyClientBehavior(OperationDescription operationDescription, ClientOperation clientOperation) { }
            public void Validate(OperationDescription operationDescription) { }

            public void ApplyDispatchBehavior(OperationDescription operationDescription, DispatchOperation dispatchOperation)
            {
                m_inner = dispatchOperation.Formatter;
                m_requestType = operationDescription.Messages[0].MessageType;
                dispatchOperation.Formatter = this;
            }

            public void DeserializeRequest(Message message, object[] parameters)
            {
                MessageBuffer buffer = message.CreateBufferedCopy(int.MaxValue);
                try
                {
                    m_inner.DeserializeRequest(buffer.CreateMessage(), parameters);
                }
                catch (NullReferenceException)
                {
                    parameters[0] = Activator.CreateInstance(m_requestType);
                }
            }

            public Message SerializeReply(MessageVersion messageVersion, object[] parameters, object result)
            {
                if (result != null)
                {
                    foreach (FieldInfo field in result.GetType().GetFields())
                    {
                        if (field.GetValue(result) != null || !field.IsDefined(typeof(MessageBodyMemberAttribute), false))
                            continue;
                        Type type = field.FieldType;
                        object empty = type == typeof(object) ? new object() : type == typeof(string) ? string.Empty
                            : type.IsArray ? (object)Array.CreateInstance(type.GetElementType(), 0) : Activator.CreateInstance(type);
                        field.SetValue(result, empty);
                    }
                }
                return m_inner.SerializeReply(messageVersion, parameters, result);
            }
        }
    }
}
