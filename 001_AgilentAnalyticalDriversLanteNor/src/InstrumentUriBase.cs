using System;

namespace Agilent.Analytical.Drivers.LanteNor
{
    /// <summary>
    /// Location of an instrument's web service. A connection reads Uri for the service endpoint
    /// and ToString for the base address of the service description (?WSDL).
    /// </summary>
    public abstract class InstrumentUriBase
    {
        private readonly Uri m_uri;

        protected InstrumentUriBase(Uri uri)
        {
            if (uri == null)
                throw new ArgumentNullException("uri");
            m_uri = uri;
        }

        /// <summary>
        /// Absolute address of the instrument's service endpoint.
        /// </summary>
        public Uri Uri
        {
            get { return m_uri; }
        }

        public override string ToString()
        {
            return m_uri.ToString();
        }
    }

    /// <summary>
    /// An instrument reached at a plain http address, for example http://192.0.2.10:8080/LanteNor.
    /// </summary>
    public class InstrumentUri : InstrumentUriBase
    {
        public InstrumentUri(Uri uri)
            : base(uri)
        {
        }

        public InstrumentUri(string uri)
            : base(new Uri(uri, UriKind.Absolute))
        {
        }
    }
}
