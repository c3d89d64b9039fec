/*
 * Holds proxy settings: host, port, type, credentials, bypass list and flags, plus an
 * authorization string derived from user and password. Most setters throw SshException 211 while
 * the connected flag is set, so SetConnected(true) freezes the configuration until it is cleared;
 * SetBypassList, SetEnabled and SetConnected are exempt. Null strings are stored as empty strings,
 * which lets Equals and GetHashCode call string methods without null checks.
 */
using System;

namespace SftpClient
{
	sealed class FirewallSettings : SftpVersionInfo
	{
		private bool connected = false;
		
		private string authorization = "";
		private string host = "";
		private string password = "";
		private int port = 0;
		private int proxyType = 0;
		private string user = "";
		private bool autoDetect = false;
		private string  bypassList = "";
		private string identity = "";
		private bool enabled = true;
		
		private bool authRequired = false;

		public FirewallSettings()
		{
		}

		public string GetAuthorization()
		{
			return authorization;
		}
		
		public string GetHost()
		{
			return host;
		}
		
		public string GetPassword()
		{
			return password;
		}
		
		public int GetPort()
		{
			return port;
		}
		
		public int GetProxyType()
		{
			return proxyType;
		}
		
		public string GetUser()
		{
			return user;
		}
		
		public bool IsConnected()
		{
			return connected;
		}

		public bool IsAutoDetect()
		{
			return autoDetect;
		}

		public bool IsAuthRequired()
		{
			return authRequired;
		}

		public string GetBypassList()
		{
			return  bypassList;
		}
		
		public string GetIdentity()
		{
			return  identity;
		}

		/// <summary>
		/// A value set here is replaced the next time SetUser or SetPassword recomputes the
		/// authorization.
		/// </summary>
		public void SetAuthorization(string value)
		{
			if (connected)
				throw new SshException(211, "Cannot change Firewall Authorization while connected.");
			else
				authorization = value != null ? value : "";
		}
		
		public void SetHost(string value)
		{
			if (connected)
				throw new SshException(211, "Cannot change Firewall Host while connected.");
			else
				host = value != null ? value : "";
		}

		public void SetPassword(string value)
		{
			if (connected)
				throw new SshException(211, "Cannot change Firewall Password while connected.");
			else
			{
				password = value != null ? value : "";
				UpdateAuthorization();
			}
		}
		
		public void SetPort(int value)
		{
			if (connected)
				throw new SshException(211, "Cannot change Firewall Port while connected.");
			else
				port = value;
		}
		
		public void SetProxyType(int value)
		{
			if (connected)
				throw new SshException(211, "Cannot change Firewall Type while connected.");
			else
			{
				proxyType = value;
				// A default port is filled in only when none is set. With port 0, type 1 gives 80
				// and type 2 gives 1080, while an existing port such as 8080 is kept.
				if ((port == 0) && (value != 0))
					port = value == 1 ? 80 : 1080;
			}
		}

		public void SetUser(string value)
		{
			if (connected)
				throw new SshException(211, "Cannot change Firewall User while connected.");
			else
			{
				user = value != null ? value : "";
				UpdateAuthorization();
			}
		}

		public void SetAutoDetect(bool value)
		{
			if (connected)
				throw new SshException(211, "Cannot change Firewall AutoDetect while connected.");
			else
				autoDetect = value;
		}

		public void SetBypassList(string value)
		{
			// Unlike the other setters, this is allowed while connected; null is stored as an
			// empty string.
			bypassList = value != null ? value : "";
		}
		
		private void UpdateAuthorization()
		{
			// Both empty clears the authorization. Otherwise the text user + ":" + password is
			// encoded, so user "a" with an empty password encodes "a:".
			if ((user.Length == 0) && (password.Length == 0))
				authorization = "";
			else
			{
				CO encoder = new CO(null, new object());
				encoder.X(1);
				encoder.U(65535);
				encoder.L(StringUtil.yG(user + ":" + password));
				// An SshException from Wf is swallowed, so an authorization string is still
				// produced from t().
				try
				{
					encoder.Wf(2);
				}
				catch (SshException)
				{
				}
				authorization = StringUtil.pM(encoder.t());
			}
		}

        public bool IsEnabled()
        {
            return enabled;
        }

		public void SetEnabled(bool value)
		{
			enabled = value;
		}

		public void SetConnected(bool value)
		{
			connected = value;
		}
		
		/// <summary>
		/// Compares every setting except the connected and authRequired flags, so two settings
		/// objects can be equal while in different connection states.
		/// </summary>
		public override bool Equals(object other)
		{
			if (this == other)
				return true;
			else if (!(other is FirewallSettings))
				return false;
			
			FirewallSettings settings = (FirewallSettings)other;
			return authorization.Equals(settings.authorization)
			&& host.Equals(settings.host)
			&& password.Equals(settings.password)
			&& user.Equals(settings.user)
			&& bypassList.Equals(settings.bypassList)
			&& identity.Equals(settings.identity)
			&& autoDetect == settings.autoDetect
			&& port == settings.port
			&& proxyType == settings.proxyType
			&& enabled == settings.enabled;
		}
		
		/// <summary>
		/// XORs the hashes of exactly the fields Equals compares, so equal objects get equal
		/// hashes.
		/// </summary>
		public override int GetHashCode()
		{
			return authorization.GetHashCode()
				^ host.GetHashCode()
				^ password.GetHashCode()
				^ user.GetHashCode()
				^ bypassList.GetHashCode()
				^ identity.GetHashCode()
				^ autoDetect.GetHashCode()
				^ port.GetHashCode()
				^ proxyType.GetHashCode()
				^ enabled.GetHashCode();
		}
	}
}
