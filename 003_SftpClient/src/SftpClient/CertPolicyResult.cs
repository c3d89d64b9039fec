namespace SftpClient
{
    /// <summary>
    /// The sync TLS code's name for TlsUtilities (TLS labels, markers, status codes, name/id
    /// tables): each member hands on to the TlsUtilities member the async twin uses at the same
    /// place. WX, the HelloRetryRequest random of RFC 8446 4.1.3, is the one value only the sync
    /// side uses.
    /// </summary>
    internal static class CertPolicyResult
    {
        public static uint F { get { return TlsUtilities.NullCipherSuite; } }
        public static uint R { get { return TlsUtilities.CertificateExpiredError; } }
        public static uint jvr { get { return TlsUtilities.CertificateUntrustedRootError; } }

        public static byte[] WL { get { return TlsUtilities.EmptyLabel; } }
        public static byte[] W { get { return TlsUtilities.MasterSecretLabel; } }
        public static byte[] L { get { return TlsUtilities.ExtendedMasterSecretLabel; } }
        public static byte[] jvo { get { return TlsUtilities.KeyExpansionLabel; } }
        public static byte[] U { get { return TlsUtilities.ClientWriteKeyLabel; } }
        public static byte[] G { get { return TlsUtilities.ServerWriteKeyLabel; } }
        public static byte[] jvp { get { return TlsUtilities.IvBlockLabel; } }
        public static byte[] m { get { return TlsUtilities.FinishedLabel; } }
        public static byte[] v { get { return TlsUtilities.DerivedLabel; } }
        public static byte[] O { get { return TlsUtilities.ClientHandshakeTrafficLabel; } }
        public static byte[] d { get { return TlsUtilities.ServerHandshakeTrafficLabel; } }
        public static byte[] Y { get { return TlsUtilities.ClientAppTrafficLabel; } }
        public static byte[] p { get { return TlsUtilities.ServerAppTrafficLabel; } }
        public static byte[] jvu { get { return TlsUtilities.ExporterMasterLabel; } }
        public static byte[] WW { get { return TlsUtilities.ResumptionMasterContext; } }
        public static byte[] Z { get { return TlsUtilities.ResumptionLabel; } }
        public static byte[] Wq { get { return TlsUtilities.ResumptionBinderLabel; } }
        public static byte[] WS { get { return TlsUtilities.Tls13DowngradeTls12Marker; } }
        public static byte[] Wf { get { return TlsUtilities.Tls13DowngradeTls11Marker; } }
        public static readonly byte[] WX = {
            0xCF, 0x21, 0xAD, 0x74, 0xE5, 0x9A, 0x61, 0x11, 0xBE, 0x1D, 0x8C, 0x02, 0x1E, 0x65, 0xB8, 0x91,
            0xC2, 0xA2, 0x11, 0x16, 0x7A, 0xBB, 0x8C, 0x5E, 0x07, 0x9E, 0x09, 0xE2, 0xC8, 0xA8, 0x33, 0x9C };

        public static byte[] k(byte[] first, byte[] second) { return TlsUtilities.Concat(first, second); }
        public static byte[] h(byte[] first, byte[] second, byte[] third) { return TlsUtilities.ConcatThree(first, second, third); }
        public static int h(string name) { return TlsUtilities.SignatureSchemeFromName(name); }
        public static string b(int scheme) { return TlsUtilities.GetSignatureSchemeName(scheme); }
        public static string t(int scheme) { return TlsUtilities.GetHashAlgorithmName(scheme); }
        public static int I(string name) { return TlsUtilities.NamedGroupFromName(name); }
        public static string X(int group) { return TlsUtilities.GetNamedGroupName(group); }
        public static string o(int alert, bool tls13) { return TlsUtilities.GetAlertName(alert, tls13); }
        public static bool N(byte contentType) { return TlsUtilities.IsRecordContentType(contentType); }
    }
}
