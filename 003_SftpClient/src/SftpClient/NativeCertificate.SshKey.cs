namespace SftpClient
{
	/// <summary>
	/// The key members of NativeCertificate that the SSH transport calls: whether the key stands
	/// alone (no X.509 certificate around it), the SSH blob of an X.509 key, and the PKCS#11 store test.
	/// </summary>
	internal sealed partial class NativeCertificate
	{
		public bool IsNativeKey()
		{
			return GetRawData().Length == 0;
		}

		// The blob of the x509v3-sign-* key types: the certificate's DER encoding.
		public byte[] GetPublicKeyBlob()
		{
			return GetRawData();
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
