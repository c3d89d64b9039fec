/*
 * Reports a finished connection attempt to handlers with a read-only connection id, status code
 * and description, plus four certificate settings that handlers may read and change.
 */
using System;
using SftpClient;

namespace nsoftware.@async.RaldaRix {
	public class SSHServerConnectedEventArgs : EventArgs {
		public string ConnectionId { get { return _ConnectionId; } }

		public int StatusCode { get { return _StatusCode; } }

		public string Description { get { return _Description; } }

		/// <summary>
		/// These setters write to the internal fields, so code in the same assembly can read a
		/// handler's certificate choices once the handler returns.
		/// </summary>
		public int CertStoreType {
			get { return _CertStoreType; }
			set { _CertStoreType = value; }
		}

		public string CertStore {
			get { return _CertStore; }
			set { _CertStore = value; }
		}

		public string CertPassword {
			get { return _CertPassword; }
			set { _CertPassword = value; }
		}

		public string CertSubject {
			get { return _CertSubject; }
			set { _CertSubject = value; }
		}

		internal string Charset = null;

		internal string _ConnectionId = null;
		internal int _StatusCode = 0;
		internal string _Description = null;
		internal int _CertStoreType = 0;
		internal string _CertStore = null;
		internal string _CertPassword = null;
		internal string _CertSubject = null;
	}
}
