using System;
using System.ComponentModel;

namespace nsoftware.RaldaRix {
	/// <summary>SSHServerConnected event args which hold information about a new connection.</summary>
	public class SSHServerConnectedEventArgs : System.EventArgs {
        /// <summary>
        /// Identifies the new connection. Later events for the same connection report the same id.
        /// </summary>
        public string ConnectionId { get { return _ConnectionId; } }
        internal string _ConnectionId = null;
        /// <summary>
        /// Status of the connection attempt, with Description giving the matching text.
        /// </summary>
        public int StatusCode { get { return _StatusCode; } }
        internal int _StatusCode = 0;
        public string Description { get { return _Description; } }
        internal string _Description = null;
        /// <summary>The type of certificate store for this certificate.</summary>
        public int CertStoreType { get { return _CertStoreType; } set { _CertStoreType = value; } }
        /// <summary>
        /// The default of 0 applies when the handler leaves the store type unset.
        /// </summary>
        internal int _CertStoreType = 0;
        /// <summary>The name of the certificate store.</summary>
        public string CertStore { get { return _CertStore; } set { _CertStore = value; } }
        internal string _CertStore = null;
        /// <summary>If the certificate store is of a type that requires a password, this property is used to specify that password to open the certificate store.</summary>
        public string CertPassword { get { return _CertPassword; } set { _CertPassword = value; } }
        internal string _CertPassword = null;
        /// <summary>The subject of the certificate.</summary>
        public string CertSubject { get { return _CertSubject; } set { _CertSubject = value; } }
        internal string _CertSubject = null;

        //// Set the character set to use when converting from byte arrays to strings.
        internal string Charset = null;
	}
}
