using System;

namespace Agilent.Analytical.Drivers.LanteNor
{
    /// <summary>
    /// Names a stored object by domain and ID in the form scheme://DOMAIN/ID, for example
    /// sequence://PERSISTENT/2. The scheme is not checked; the domain is matched without regard to
    /// case.
    /// </summary>
    public class StorageUri
    {
        private StorageDomain m_domain;
        private ushort m_id;

        public StorageUri(StorageDomain domain, ushort id)
        {
            m_domain = domain;
            m_id = id;
        }

        public StorageUri(string uri)
        {
            Uri parsed = new Uri(uri, UriKind.Absolute);
            m_domain = (StorageDomain)Enum.Parse(typeof(StorageDomain), parsed.Host, true);
            string last = parsed.AbsolutePath.Trim('/');
            ushort id;
            if (ushort.TryParse(last, out id))
                m_id = id;
            else
                Name = Uri.UnescapeDataString(last);
        }

        public StorageDomain Domain
        {
            get { return m_domain; }
        }

        public ushort ID
        {
            get { return m_id; }
        }

        /// <summary>
        /// The name given in place of an ID, or null when the URI holds an ID.
        /// </summary>
        public string Name { get; private set; }

        public override string ToString()
        {
            return "storage://" + m_domain + "/" + (Name != null ? Uri.EscapeDataString(Name) : m_id.ToString());
        }
    }

    /// <summary>
    /// Names a method by domain and either ID or name, for example method://PERSISTENT/3 or
    /// method://PERSISTENT/Oven%20ramp. A name is looked up in the instrument's method catalog.
    /// </summary>
    public class MethodUri : StorageUri
    {
        public MethodUri(StorageDomain domain, ushort id)
            : base(domain, id)
        {
        }

        public MethodUri(string uri)
            : base(uri)
        {
        }
    }
}
