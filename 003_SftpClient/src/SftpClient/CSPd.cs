/*
 * Parses TLS ClientHello and ServerHello bodies into their fixed fields and a list of TlsExtension
 * entries, and reads the supported_versions (type 43) and ALPN (type 16) extensions from that
 * list. ServerHello takes its negotiated version from extension 43 when present and from its
 * legacy version field otherwise. RecordProtocol holds a cipher object together with an epoch and
 * a sequence counter; the enabled flag is passed in only when the cipher is created or attached.
 */
using System;
using System.Collections.Generic;

namespace SftpClient
{
	// These classes are thought for internal use. They are not meant to be used directly.

	internal sealed class TlsExtension
	{
		public int Type = 0;
		public byte[] Data = ICharsetProvider.izg;
		/// <summary>
		/// The first length value is halved to get the entry count, so a length of 4 yields two
		/// versions. Any type other than 43 yields an empty array.
		/// </summary>
		public int[] ReadVersionList()
		{
			if (Type == 43)
			{
				ByteReader psi = new ByteReader(Data);
				int[] g = new int[psi.t() / 2];
				for (int i = 0; i < g.Length; i++)
				{
					g[i] = psi.C() & 0xFFFF;
				}
				return g;
			}
			else return new int[0];
		}
		public int ReadSelectedVersion()
		{
			if (Type == 43)
			{
				// The two big-endian bytes form the version, so 0x03, 0x04 gives 0x304.
				return ((Data[0] & 0xFF) << 8) | (Data[1]);
			}
			else return 0;
		}
		public String ReadProtocolNames()
		{
			if (Type == 16)
			{
				String s = "";
				ByteReader psi = new ByteReader(Data);
				int rem = psi.k();
				// Each name costs its length plus one prefix byte. For example, "h2" and
				// "http/1.1" use 3 + 9 = 12 and produce "h2,http/1.1".
				while (rem > 0)
				{
					int size = psi.t();
					if (s.Length > 0) s += ",";
					s += StringHelper.Af(psi.VR(size));
					rem -= size + 1;
				}
				return s;
			}
			else return "";
		}
	}

	internal sealed class ClientHello
	{
		public int ProtocolVersion = 0;
		public byte[] Random = ICharsetProvider.izg;
		public byte[] SessionId = ICharsetProvider.izg;
		public int[] CipherSuites = new int[0];
		public byte[] CompressionMethods = new byte[0];
		public CertificateList Extensions = new CertificateList();
		/// <summary>
		/// ix is a one-element in/out cursor: parsing starts at ix[0], and afterwards ix[0] is
		/// moved forward so the caller can continue past this message.
		/// </summary>
		public void Parse(byte[] buf, int[] ix)
		{
			ByteReader psi = new ByteReader(buf, ix[0], buf.Length - ix[0]);
			ProtocolVersion = psi.k();
			Random = psi.VR(32);
			var id = psi.t();
			SessionId = psi.VR(id);
			CipherSuites = new int[psi.k() / 2];
			for (int i = 0; i < CipherSuites.Length; i++)
			{
				CipherSuites[i] = psi.k();
			}
			CompressionMethods = new byte[psi.t()];
			for (int i = 0; i < CompressionMethods.Length; i++)
			{
				CompressionMethods[i] = psi.t();
			}
			// The extension block is optional, so it is read only when at least two bytes appear
			// to remain.
			if (psi.V() >= 2)
			{
				int rem = psi.k();
				while (rem > 0)
				{
					TlsExtension ext = new TlsExtension();
					ext.Type = psi.k();
					ext.Data = psi.VR(psi.k());
					Extensions.Add(ext);
					// Each extension uses a 2-byte type, a 2-byte length and its data. A block of
					// 10 holding one extension with 6 data bytes ends at 0.
					rem -= 2 + 2 + ext.Data.Length;
				}
			}
			ix[0] += psi.L();
		}
		public static TlsExtension FindExtension(CertificateList exts, int type)
		{
			for (int i = 0; i < exts.Count; i++)
			{
				TlsExtension ext = (TlsExtension)exts[i];
				if (ext.Type == type) return ext;
			}
			return null;
		}
		/// <summary>
		/// Without extension 43, the list is derived from the legacy version, so 0x303 lists four
		/// versions from TLS 1.2 down to SSL 3.0.
		/// </summary>
		public int[] GetSupportedVersions()
		{
			var ext = FindExtension(Extensions, 43);
			if (ext != null) return ext.ReadVersionList();
			else if (ProtocolVersion >= 0x303)
			{
				return new int[] { 0x303, 0x302, 0x301, 0x300 }; // TLS 1.2, TLS 1.1, TLS 1.0, SSL 3.0
			}
			else if (ProtocolVersion == 0x302)
			{
				return new int[] { 0x302, 0x301, 0x300 }; // TLS 1.1, TLS 1.0, SSL 3.0
			}
			else if (ProtocolVersion == 0x301)
			{
				return new int[] { 0x301, 0x300 }; // TLS 1.0, SSL 3.0
			}
			else if (ProtocolVersion == 0x300)
			{
				return new int[] { 0x300 }; // SSL 3.0
			}
			else return new int[0];
		}
	}
	internal sealed class ServerHello
	{
		public int LegacyVersion = 0;
		public byte[] Random = ICharsetProvider.izg;
		public byte[] SessionId = ICharsetProvider.izg;
		public int CipherSuite = 0;
		public byte CompressionMethod = 0;
		public CertificateList Extensions = new CertificateList();
		public void Parse(byte[] buf, int[] ix)
		{
			ByteReader psi = new ByteReader(buf, ix[0], buf.Length - ix[0]);
			LegacyVersion = psi.k();
			Random = psi.VR(32);
			var sid = psi.t();
			SessionId = psi.VR(sid);
			CipherSuite = psi.k();
			CompressionMethod = psi.t();
			if (psi.V() >= 2)
			{
				int rem = psi.k();
				while (rem > 0)
				{
					TlsExtension ext = new TlsExtension();
					ext.Type = psi.k();
					ext.Data = psi.VR(psi.k());
					Extensions.Add(ext);
					rem -= 2 + 2 + ext.Data.Length;
				}
			}
			ix[0] += psi.L();
		}
		public int GetNegotiatedVersion()
		{
			var ext = ClientHello.FindExtension(Extensions, 43);
			return ext == null ? LegacyVersion : ext.ReadSelectedVersion();
		}
		public String GetVersionName()
		{
			switch (GetNegotiatedVersion())
			{
				case 0x304: return "TLS1.3";
				case 0x303: return "TLS1.2";
				case 0x302: return "TLS1.1";
				case 0x301: return "TLS1.0";
				case 0x300: return "SSL3.0";
				// The number is concatenated in decimal, so 0x305 shows as "Unknown (773)".
				default: return "Unknown (" + GetNegotiatedVersion() + ")";
			}
		}
		public String GetCipherName()
		{
			return CipherSuiteNames.e(CipherSuite);
		}
		public String GetAlpnProtocol()
		{
			var ext = ClientHello.FindExtension(Extensions, 16);
			return ext == null ? "" : ext.ReadProtocolNames();
		}
	}
	internal sealed class RecordProtocol
	{
		public CipherSuiteNames Cipher;
		/// <summary>
		/// Takes effect only on the next CreateCipher or AttachCipher call, because the flag is
		/// passed in at creation.
		/// </summary>
		public void SetCipherEnabled(bool v)
		{
			cipherEnabled = v;
		}
		public void CreateCipher(int version)
		{
			Cipher = CipherSuiteNames.U(version, cipherEnabled);
		}
		public void AttachCipher(CipherSuiteNames x)
		{
			Cipher = x.y(cipherEnabled);
		}
		private int epoch = 0;
		public int GetEpoch()
		{
			return this.epoch;
		}
		public void SetEpoch(int v)
		{
			this.epoch = v;
		}
		private bool reset = false;
		/// <summary>
		/// Zeroes the counter and sets a flag that nothing here clears again.
		/// </summary>
		public void ResetSequence()
		{
			this.reset = true;
			sequenceNumber = 0L;
		}
		public bool IsReset()
		{
			return this.reset;
		}
		private long sequenceNumber = 0L;
		public long NextSequenceNumber()
		{
			// Returns the current value before incrementing, so the first call after a reset
			// returns 0.
			return sequenceNumber++;
		}
		/// <summary>
		/// Cipher stays null until CreateCipher or AttachCipher has run, and this call would throw
		/// before then.
		/// </summary>
		public void AddData(byte[] t)
		{
			Cipher.h(t);
		}
		public void AddDataWithNonce(byte[] t, byte[] p)
		{
			Cipher.h(t, p);
		}
		public void SetKeyMaterial(byte[] s)
		{
			Cipher.P(s);
		}
		public byte[] Finish()
		{
			return Cipher.N();
		}

		private bool cipherEnabled = true;
	}
}
