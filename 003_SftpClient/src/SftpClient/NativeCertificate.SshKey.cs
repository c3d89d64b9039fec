namespace SftpClient
{
	/// <summary>
	/// The key members of NativeCertificate that the SSH transport calls: whether the key stands
	/// alone (no X.509 certificate around it), the SSH blob of an EC key, and the PKCS#11 store test.
	/// </summary>
	internal sealed partial class NativeCertificate
	{
		public bool IsNativeKey()
		{
			return GetRawData().Length == 0;
		}

		// string "ecdsa-sha2-nistpN", string "nistpN", string Q (RFC 5656).
		public byte[] GetPublicKeyBlob()
		{
			CipherKey key = (CipherKey)CertEncoder.ToEcKey(this);
			string curve = key.CurveId == 0 ? "nistp256" : key.CurveId == 1 ? "nistp384" : "nistp521";
			ByteReader writer = new ByteReader();
			writer.Vc("ecdsa-sha2-" + curve);
			writer.Vc(curve);
			writer.VQ(key.dB(false));
			return writer.I();
		}

		// Whether the key lives on a PKCS#11 token (CertStoreTypes.cstPKCS11).
		public bool cR()
		{
			return GetStoreType() == 23;
		}

		// The certificate's private key (CertEncoder.q signs with it).
		public KeyParameterStore e()
		{
			return GetExportStore().Ab();
		}

		// The friendly name the certificate has in its store.
		public string Gk()
		{
			return certHandle == null ? "" : certHandle.Gk();
		}
	}
}
