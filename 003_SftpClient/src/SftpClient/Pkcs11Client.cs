/*
 * Wraps a PKCS#11 (Cryptoki) library loaded from a DLL at run time so callers can list token
 * slots, log in, enumerate certificates and keys, and sign data with a private key held on a
 * token. SetDllPath loads the library and binds its C_ entry points to delegates. The usual call
 * order after that is SetSlotId, Login, LoadCertificates or LoadCertificateFromStore,
 * SetDataToSign, Sign, GetSignature and Logout. The session handle, login flag, slot id,
 * certificate list and selected key index are shared by all of these, and Reset or ResetSession
 * clear them. An optional background thread polls for slot events and reports them through
 * SlotChanged and the log sink.
 */
#pragma warning disable 1591

namespace SftpClient
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Runtime.InteropServices;
  using System.Security.Cryptography;
  using System.Threading;
  using System.Threading.Tasks;

  /// <summary>
  /// Each native call goes through a delegate field, and its return code goes through CheckResult,
  /// which turns any nonzero code into an SshException with code 900; most state checks throw code
  /// 202 instead.
  /// </summary>
  internal sealed class Pkcs11Client : CommandSource
  {
    /// <summary>
    /// Win32 loader calls that bind the PKCS#11 DLL chosen through SetDllPath; the LoadLibrary
    /// handle stays in libraryHandle until Reset or a failed InitializeLibrary frees it.
    /// </summary>
    [DllImport("kernel32", EntryPoint = "LoadLibrary", SetLastError = true)]
    internal static extern IntPtr LoadLibrary(string p);
    [DllImport("kernel32.dll", EntryPoint = "FreeLibrary", SetLastError = true)]
    internal static extern bool FreeLibrary(IntPtr p);
    [DllImport("kernel32.dll", EntryPoint = "GetProcAddress", SetLastError = true)]
    internal static extern IntPtr GetProcAddress(IntPtr p, string a);

    /// <summary>
    /// Raised by RaiseSlotEvent on the monitoring thread, so subscribers run on that background
    /// thread, not on the caller's.
    /// </summary>
    private event EventHandler<DeviceChangedEventArgs> SlotChanged;

    /// <summary>
    /// The event itself is private, so subscribing and unsubscribing go through these two methods.
    /// </summary>
    public void AddSlotEventHandler(EventHandler<DeviceChangedEventArgs> p) { SlotChanged += p; }
    public void RemoveSlotEventHandler(EventHandler<DeviceChangedEventArgs> p) { SlotChanged -= p; }

    /// <summary>
    /// Attribute, object class and key type codes from the PKCS#11 standard; the class codes are
    /// written into search templates as 4-byte values through BitConverter.
    /// </summary>
    private const int CKA_CLASS = 0x0;
    private const int CKA_TOKEN = 0x1;
    private const int CKA_LABEL = 0x3;
    private const int CKA_VALUE = 0x11;
    private const int CKA_CERTIFICATE_TYPE = 0x80;
    private const int CKA_KEY_TYPE = 0x100;
    private const int CKA_SUBJECT = 0x101;
    private const int CKA_ID = 0x102;
    private const int CKA_MODULUS = 0x120;
    private const int CKA_PUBLIC_EXPONENT = 0x122;
    private const int CKA_EC_PARAMS = 0x180;
    private const int CKA_EC_POINT = 0x181;
    private const int CKO_CERTIFICATE = 1;
    private const int CKO_PUBLIC_KEY = 2;
    private const int CKO_PRIVATE_KEY = 3;
    private const int CKO_SECRET_KEY = 4;
    private const int CKK_RSA = 0;
    private const int CKK_EC = 3;

    /// <summary>
    /// Entry points bound by InitializeLibrary from the loaded DLL; they stay null until a library
    /// is loaded. Public methods call CheckDllPath before using them, and InitializeLibrary clears
    /// dllPath whenever loading fails.
    /// </summary>
    private InitializeFunction initialize = null;
    private FinalizeFunction finalize = null;
    private GetSlotListFunction getSlotList = null;
    private GetSlotInfoFunction getSlotInfo = null;
    private OpenSessionFunction openSession = null;
    private CloseSessionFunction closeSession = null;
    private LoginFunction login = null;
    private LogoutFunction logout = null;
    private FindObjectsInitFunction findObjectsInit = null;
    private FindObjectsFunction findObjects = null;
    private FindObjectsFinalFunction findObjectsFinal = null;
    private GetAttributeValueFunction getAttributeValue = null;
    private GetTokenInfoFunction getTokenInfo = null;
    private SignInitFunction signInit = null;
    private SignFunction sign = null;
    private VerifyInitFunction verifyInit = null;
    private VerifyFunction verify = null;
    private EncryptInitFunction encryptInit = null;
    private EncryptFunction encrypt = null;
    private DecryptInitFunction decryptInit = null;
    private DecryptFunction decrypt = null;
    private SignEncryptUpdateFunction signEncryptUpdate = null;
    private DecryptVerifyUpdateFunction decryptVerifyUpdate = null;
    private GenerateKeyFunction generateKey = null;
    private GenerateKeyPairFunction generateKeyPair = null;
    private WrapKeyFunction wrapKey = null;
    private UnwrapKeyFunction unwrapKey = null;
    private DestroyObjectFunction destroyObject = null;
    private WaitForSlotEventFunction waitForSlotEvent = null;
    /// <summary>
    /// An empty dllPath means no library is loaded. pin is kept after a successful Login so
    /// BuildCertificateId can pass it to CertificateIdBuilder.Build.
    /// </summary>
    private string dllPath = "";
    private string pin = "";
    private IntPtr libraryHandle = IntPtr.Zero;
    private bool loggedIn = false;
    /// <summary>
    /// Handle of the single session opened by Login; zero while no session is open.
    /// </summary>
    private IntPtr sessionHandle = IntPtr.Zero;
    /// <summary>
    /// InvalidSlot (-1) means no slot is chosen; Login refuses to run until SetSlotId stores a
    /// non-negative id.
    /// </summary>
    private IntPtr slotId = InvalidSlot;
    /// <summary>
    /// User type passed to C_Login; 1 is CKU_USER, the normal user in PKCS#11.
    /// </summary>
    private IntPtr userType = new IntPtr(1);
    /// <summary>
    /// Mechanism code for C_SignInit; 1 is CKM_RSA_PKCS in PKCS#11, and ResetSession puts it back
    /// to 1.
    /// </summary>
    private int mechanismType = 1;
    /// <summary>
    /// keyId and keyLength are read and written only through GetParameterAsync. algorithmParameter
    /// is set the same way and also becomes the mechanism parameter in Sign.
    /// </summary>
    private byte[] keyId = SessionBase.emptyBytes;
    private int keyLength = -1;
    private byte[] algorithmParameter = SessionBase.emptyBytes;
    /// <summary>
    /// dataToSign is the input of Sign and signature its output; both return to empty arrays on
    /// reset.
    /// </summary>
    private byte[] dataToSign = SessionBase.emptyBytes;
    private byte[] signature = SessionBase.emptyBytes;
    /// <summary>
    /// Index into certificates of the key that Sign uses; -1 means none is selected, and
    /// LoadCertificateFromStore sets it to 0 once it finds the stored key pair.
    /// </summary>
    private int currentKey = -1;
    /// <summary>
    /// monitorThread is null whenever monitoring is off; stopMonitoring is the flag the
    /// MonitorSlots loop checks on each pass.
    /// </summary>
    private System.Threading.Thread monitorThread = null;
    private bool stopMonitoring = false;
    /// <summary>
    /// certificates holds the CertificateContext entries built by the load methods; slots holds the
    /// DeviceRecord list that RefreshSlots rebuilds.
    /// </summary>
    private ItemList certificates = new ItemList();
    private List<DeviceRecord> slots = new List<DeviceRecord>();
    /// <summary>
    /// Optional receiver of slot, key, status and event reports; when it is null those reports are
    /// dropped.
    /// </summary>
    private ILogSink logSink = null;
    /// <summary>
    /// p becomes the log sink only if it implements ILogSink, otherwise the Notify methods report
    /// nothing; a is passed on to the CommandSource base.
    /// </summary>
    public Pkcs11Client(object p, object a) : base(a) // constructor
    {
      if (p is ILogSink) { logSink = ((ILogSink)p); }
    }

    /// <summary>
    /// Loading happens at once: InitializeLibrary calls Reset first, so changing the path drops the
    /// session, login, certificates and monitoring thread of the previous library.
    /// </summary>
    public void SetDllPath(string p)
    {
      dllPath = p;
      InitializeLibrary();
    }

    public string GetDllPath() { return dllPath; }

    /// <summary>
    /// ResetSession runs before the new id is stored, so the login state, PIN, selected key and
    /// certificates of the previous slot are forgotten. Any negative value maps to InvalidSlot; for
    /// example, -3 leaves no slot selected.
    /// </summary>
    public void SetSlotId(int p)
    {
      ResetSession();
      slotId = p < 0 ? InvalidSlot : new IntPtr(p);
    }

    public void SetDataToSign(byte[] p) { dataToSign = p; }
    public byte[] GetSignature() { return signature; }
    public void SetMechanismType(int p) { mechanismType = p; }

    public bool IsLoggedIn() { return loggedIn; }
    /// <summary>
    /// Asking for the current state does nothing. Starting creates a background thread running
    /// MonitorSlots, which needs waitForSlotEvent and getSlotList from a loaded library. Stopping
    /// sets the flag, waits for the thread, then clears the flag so a later start begins fresh.
    /// </summary>
    public void SetMonitoring(bool p)
    {
      if (p == IsMonitoring()) return;
      if (p)
      {
        monitorThread = new System.Threading.Thread(new System.Threading.ThreadStart(MonitorSlots));
        monitorThread.IsBackground = true;
        monitorThread.Start();
      }
      else
      {
        stopMonitoring = true;
        // Join blocks until MonitorSlots sees the flag at the top of its loop and returns; the
        // flag is reset only after that, so the old thread cannot miss it.
        monitorThread.Join();
        stopMonitoring = false;
        monitorThread = null;
      }
    }
    public bool IsMonitoring() { return monitorThread != null; }
    public List<DeviceRecord> GetSlots() { return slots; }
    public ItemList GetCertificates() { return certificates; }
    /// <summary>
    /// Returns the object to its unloaded state: it stops monitoring, drops the bound entry points
    /// and session values, closes any open session through C_CloseSession and unloads the DLL.
    /// closeSession is cleared after the others because it is still needed to close the session.
    /// </summary>
    public void Reset()
    {
      SetMonitoring(false);
      initialize = null;
      getSlotList = null;
      getSlotInfo = null;
      openSession = null;
      login = null;
      logout = null;
      findObjectsInit = null;
      findObjects = null;
      findObjectsFinal = null;
      getAttributeValue = null;
      getTokenInfo = null;
      signInit = null;
      sign = null;
      verifyInit = null;
      verify = null;
      encryptInit = null;
      encrypt = null;
      decryptInit = null;
      decrypt = null;
      signEncryptUpdate = null;
      decryptVerifyUpdate = null;
      generateKeyPair = null;
      wrapKey = null;
      unwrapKey = null;
      destroyObject = null;
      loggedIn = false;
      slotId = InvalidSlot;
      userType = new IntPtr(1);
      certificates.Clear();
      dataToSign = SessionBase.emptyBytes;
      signature = SessionBase.emptyBytes;
      keyId = SessionBase.emptyBytes;
      currentKey = -1;

      SetMonitoring(false);
      if (sessionHandle != IntPtr.Zero && closeSession != null)
        closeSession(sessionHandle);
      sessionHandle = IntPtr.Zero;
      closeSession = null;
      finalize = null;
      if (libraryHandle != IntPtr.Zero)
      {
        // FreeLibrary failures are swallowed so that Reset, and Dispose through it, still finish
        // clearing the handle.
        try { FreeLibrary(libraryHandle); }
        catch (Exception) { }
      }
      libraryHandle = IntPtr.Zero;
    }
    /// <summary>
    /// Handles the AlgorithmParameter and KeyId settings, carried as hex strings, and KeyLength,
    /// carried as a decimal number. A get returns the current value; a set stores the new one and
    /// returns an empty string. Any other name goes to the base class. Example: setting KeyId to
    /// "0A1B" stores the bytes 0x0A and 0x1B, and a later get returns them as hex.
    /// </summary>
    protected internal override async Task<string> GetParameterAsync(ConfigurationRequest p)
    {
      if (p.IsName("AlgorithmParameter"))
      {
        if (p.IsGet())
        {
          return StringUtil.ToHex(algorithmParameter);
        }
        else // set
        {
          algorithmParameter = StringUtil.FromHex(p.GetValue());
          return "";
        }
      }
      else if (p.IsName("KeyId"))
      {
        if (p.IsGet()) // get
        {
          return StringUtil.ToHex(keyId); // output is hex string

        }
        else // set
        {
          keyId = StringUtil.FromHex(p.GetValue());
          return "";
        }
      }
      else if (p.IsName("KeyLength"))
      {
        if (p.IsGet()) // get
        {
          return keyLength.ToString();
        }
        else // set
        {
          keyLength = p.GetIntValue();
          return "";
        }
      }
      else return await base.GetParameterAsync(p);
    }

    // ************************************************
    //      Public and Internal functions
    // ************************************************

    public void Login(string p)
    {
      // Opens a session on slotId and logs in with PIN p; a call made while already logged in
      // returns without doing anything.
      CheckDllPath();

      if (loggedIn) return; // already logged in
      if (slotId == InvalidSlot)
        throw new SshException(202, "Please set the slot id first");

      // Flags value 6 is CKF_SERIAL_SESSION plus CKF_RW_SESSION, so the session is serial and
      // read-write. A failed login closes the session again.
      int ret = openSession(slotId, new IntPtr(6), IntPtr.Zero, null, ref sessionHandle);
      this.CheckResult(ret, "C_OpenSession");

      // The PIN length is given in characters, so "1234" is sent with length 4. A return of 0x100
      // (CKR_USER_ALREADY_LOGGED_IN in ErrorNames) counts as success because the user is already
      // logged in on the token.
      ret = login(sessionHandle, userType, p, new IntPtr(p.Length));
      if (ret != 0 && ret != 0x100)
      {
        // On any other failure the new session is closed and sessionHandle cleared before
        // CheckResult throws, so no half-open session is left behind.
        closeSession(sessionHandle);
        sessionHandle = IntPtr.Zero;
        this.CheckResult(ret, "C_Login");
      }

      // The PIN is kept only after a successful login, because BuildCertificateId needs it later.
      loggedIn = true;
      pin = p;
    }

    public void Logout()
    {
      // Requires an active login. It logs out and closes the session, then ResetSession clears the
      // slot id, PIN, selected key and certificates, so the next Login needs SetSlotId again. If
      // C_Logout fails, CheckResult throws before the session is closed and loggedIn stays true.
      CheckDllPath();

      if (!loggedIn) throw new SshException(202, "Please login first");

      int ret = logout(sessionHandle);
      this.CheckResult(ret, "C_Logout");

      ret = closeSession(sessionHandle);
      this.CheckResult(ret, "C_CloseSession");
      sessionHandle = IntPtr.Zero;

      ResetSession();
    }

    public void RefreshSlots()
    {
      // Rebuilds slots from the slots that hold a token, using the PKCS#11 two-call pattern: the
      // first C_GetSlotList with a null array only returns the count, and the second fills an
      // array of that size. Each slot's description and token details are logged through
      // NotifySlot and stored as a DeviceRecord.
      CheckDllPath();
      slots.Clear();
      IntPtr pull = IntPtr.Zero;
      uint[] slotList = null;
      int ret = getSlotList(true, null, ref pull);
      this.CheckResult(ret, "C_GetSlotList");

      int c = (int)pull;
      slotList = new uint[c];
      ret = getSlotList(true, slotList, ref pull);
      this.CheckResult(ret, "C_GetSlotList");
      // The empty check comes after the second call, so a count of 0 still makes both calls before
      // throwing code 900.
      if (c <= 0)
        throw new SshException(900, "Cannot connect to token, verify a token is present.");

      for (int i = 0; i < c; ++i)
      {
        IntPtr slotInfoP = IntPtr.Zero;
        try
        {
          // The SlotInfo buffer is allocated for each slot and freed in the finally block, even
          // when C_GetSlotInfo fails.
          slotInfoP = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(SlotInfo)));
          ret = getSlotInfo(new IntPtr((long)slotList[i]), slotInfoP);
          this.CheckResult(ret, "C_GetSlotInfo");
          TokenInfo tokenInfo = new TokenInfo();
          // Token info is optional: if C_GetTokenInfo fails, the default TokenInfo keeps null
          // arrays, and the label, model and serial number below become empty strings.
          try { tokenInfo = GetTokenInfo((int)slotList[i]); }
          catch (Exception) { }

          SlotInfo slotInfo = (SlotInfo)Marshal.PtrToStructure(slotInfoP, typeof(SlotInfo));
          // The text fields are fixed-size byte arrays padded with spaces, so the padding is
          // trimmed; a 32-byte label holding "Token1" followed by 26 spaces becomes "Token1".
          string desc = StringUtil.Trim(StringUtil.GetString(slotInfo.Description), new[] { ' ' });
          string manufacturerId = StringUtil.Trim(StringUtil.GetString(slotInfo.ManufacturerId), new[] { ' ' });
          long flags = slotInfo.Flags;
          string label = (tokenInfo.Label == null) ? "" : StringUtil.Trim(StringUtil.GetString(tokenInfo.Label), new[] { ' ' });
          string model = (tokenInfo.Model == null) ? "" : StringUtil.Trim(StringUtil.GetString(tokenInfo.Model), new[] { ' ' });
          string serialNumber = (tokenInfo.SerialNumber == null) ? "" : StringUtil.Trim(StringUtil.GetString(tokenInfo.SerialNumber), new[] { ' ' });

          // Bit 2 of the slot flags is CKF_REMOVABLE_DEVICE, the bit Pkcs11Token reports as
          // removable.
          bool removable = (flags & 2L) != 0;
          {// log
            this.NotifySlot((int)slotList[i], desc, manufacturerId, removable, label, model, serialNumber);
          }
          slots.Add(new DeviceRecord((int)slotList[i], desc, manufacturerId, removable, label, model, serialNumber));
        }
        finally
        {
          if (slotInfoP != IntPtr.Zero)
            Marshal.FreeHGlobal(slotInfoP);
        }
      }
    }

    public void LoadCertificates()
    {
      // Runs two searches over token objects in the logged-in session. Secret keys are only
      // reported through NotifyKeyFound, with index -1. Certificates become CertificateContext
      // entries in certificates and are reported with their index in that list.
      CheckDllPath();
      if (!loggedIn)
        throw new SshException(202, "Please login first.");

      certificates.Clear();
      Attribute[] tlabels = null;
      Attribute[] attrs;
      try
      {
        Attribute typeInfo = CreateAttribute(CKA_CLASS, BitConverter.GetBytes(CKO_SECRET_KEY));
        Attribute doTInfo = CreateAttribute(CKA_TOKEN, new byte[] { 1 });
        tlabels = new[] { typeInfo, doTInfo };

        // Only objects stored on the token (CKA_TOKEN true) of the requested class match the
        // template.
        ulong[] result = this.FindObjects(tlabels);
        int[] attrCodes = new[] { CKA_CLASS, CKA_KEY_TYPE, CKA_ID, CKA_LABEL, CKA_VALUE };
        for (int i = 0; i < result.Length; ++i)
        {
          Attribute[] keyAttr = null;

          try
          {
            try
            {
              // If reading all five attributes fails with an SshException, the first four are read
              // alone; keyAttr then has four entries and value below stays empty.
              keyAttr = GetAttributes(result[i], attrCodes);
            }
            catch (SshException)
            {
              keyAttr = GetAttributes(result[i], new[] { CKA_CLASS, CKA_KEY_TYPE, CKA_ID, CKA_LABEL });
            }

            // CKA_KEY_TYPE is read as a 4-byte integer from the buffer that GetAttributes
            // allocated.
            int keyType = Marshal.ReadInt32(keyAttr[1].Value);
            byte[] id = new byte[keyAttr[2].Length];
            Marshal.Copy(keyAttr[2].Value, id, 0, keyAttr[2].Length);
            byte[] label = new byte[keyAttr[3].Length];
            Marshal.Copy(keyAttr[3].Value, label, 0, keyAttr[3].Length);
            byte[] value = new byte[keyAttr.Length > 4 ? keyAttr[4].Length : 0];
            if (value.Length > 0) Marshal.Copy(keyAttr[4].Value, value, 0, value.Length);

            NotifyKeyFound(id, StringUtil.GetString(label), value, "SecretKey", keyType, -1);
          }
          finally
          {
            if (keyAttr != null)
              this.FreeAttributes(keyAttr);
          }
        }
      }
      finally
      {
        if (tlabels != null)
          this.FreeAttributes(tlabels);
      }

      {// load certificates
        attrs = null;
        try
        {
          Attribute typeInfo = CreateAttribute(CKA_CLASS, BitConverter.GetBytes(CKO_CERTIFICATE));
          Attribute doTInfo = CreateAttribute(CKA_TOKEN, new byte[] { 1 });
          attrs = new[] { typeInfo, doTInfo };

          ulong[] result = this.FindObjects(attrs);
          int[] attrCodes = new[] { CKA_CLASS, CKA_CERTIFICATE_TYPE, CKA_ID, CKA_LABEL, CKA_SUBJECT, CKA_VALUE };
          for (int i = 0; i < result.Length; ++i)
          {
            Attribute[] keyAttr = null;

            try
            {
              keyAttr = GetAttributes(result[i], attrCodes);

              // A certificate with no id, label or subject has nothing that FindObject could match
              // a key against, so it is skipped; continue still runs the finally block, which
              // frees its attribute buffers.
              if (keyAttr[2].Length <= 0 && keyAttr[3].Length <= 0 && keyAttr[4].Length <= 0) continue;

              int certType = Marshal.ReadInt32(keyAttr[1].Value);
              byte[] id = new byte[keyAttr[2].Length];
              Marshal.Copy(keyAttr[2].Value, id, 0, keyAttr[2].Length);
              byte[] label = new byte[keyAttr[3].Length];
              Marshal.Copy(keyAttr[3].Value, label, 0, keyAttr[3].Length);
              string ID = StringUtil.GetString(label);

              byte[] subject = new byte[keyAttr[4].Length];
              Marshal.Copy(keyAttr[4].Value, subject, 0, subject.Length);
              byte[] keyvalueByte = new byte[keyAttr[5].Length];
              Marshal.Copy(keyAttr[5].Value, keyvalueByte, 0, keyvalueByte.Length);
              // The DER certificate from CKA_VALUE is wrapped as PEM under a CERTIFICATE header;
              // LoadCertificateFromStore later compares this exact string.
              string keyvalue = StringUtil.GetString(StringUtil.ToPem(keyvalueByte, "CERTIFICATE"));

              // The private key is looked up by class plus id, then subject, then label (see
              // FindObject). The result is 0 when nothing matches, and GetPrivateKeyHandle later
              // rejects that value.
              ulong hKey = FindKeyHandle(id, subject, label, true);

              // These properties, together with the slot and token identity added by
              // BuildCertificateId, are what LoadCertificateFromStore reads to find the same key
              // again; PKCS11_PUBLIC_KEY_HANDLE holds the certificate object's own handle here.
              Hashtable cert = new Hashtable();
              Utilities.SyncSet(cert, "PKCS11_PUBLIC_KEY_PEM", keyvalue);
              Utilities.SyncSet(cert, "PKCS11_CERT_NAME", ID);
              Utilities.SyncSet(cert, "PKCS11_KEY_ID", id);
              Utilities.SyncSet(cert, "PKCS11_CERT_SUBJECT", subject);
              Utilities.SyncSet(cert, "PKCS11_PRIVATE_KEY_HANDLE", hKey);
              Utilities.SyncSet(cert, "PKCS11_PUBLIC_KEY_HANDLE", result[i]);

              CertificateContext dh = new CertificateContext(20, BuildCertificateId(cert), pin, "*");
              certificates.Add(dh);

              // The index passed is the position the new entry has just taken in certificates.
              NotifyKeyFound(id, ID, StringUtil.GetBytes(keyvalue), "PublicKey", certType, certificates.Count - 1);
            }
            finally
            {
              if (keyAttr != null)
                this.FreeAttributes(keyAttr);
            }
          }
        }
        finally
        {
          if (attrs != null)
            this.FreeAttributes(attrs);
        }
      }
    }

    public void LoadFromAllSlots(string p, string a, string b)
    {
      // Loads library p, then logs in with PIN b on each present slot, or only on the slot
      // numbered by the decimal text a when a is not empty, and gathers every slot's certificates
      // into one list. A failing slot is skipped, and the first failure is rethrown only if no
      // login succeeded. Example: the PIN fails on slot 0 and works on slot 1, so slot 1's
      // certificates are kept and nothing is thrown.
      Reset();

      Exception exceptionFromLogin = null;
      bool loggedInOnce = false;

      // fc collects the results because Logout in the finally block, and SetSlotId on the next
      // pass, clear certificates through ResetSession.
      ItemList fc = new ItemList();
      SetDllPath(p);
      RefreshSlots();


      {//check all tokens
        // int.Parse throws on non-numeric text before any slot is tried; when a is empty, slot is
        // -1 and is not used.
        int slot = ((a.Length > 0)) ? int.Parse(a) : -1;
        for (int i = 0; i < slots.Count; i++)
        {
          if ((a.Length > 0) && slot != slots[i].SlotNumber)
            continue; // need to find specified slot
          try
          {
            SetSlotId(slots[i].SlotNumber);
            Login(b);
            // loggedInOnce is set before LoadCertificates runs, so a slot whose login works but
            // whose certificate load fails still prevents the final rethrow.
            loggedInOnce = true;
            LoadCertificates();
            fc.AddRange(certificates);
          }
          catch (Exception ex)
          {
            if (exceptionFromLogin == null)
              exceptionFromLogin = ex;
            continue;
          }
          finally
          {
            // Logout runs after each slot that reached a login, and its own failures are swallowed
            // so the loop can go on.
            if (IsLoggedIn())
              try { Logout(); }
              catch (Exception) { }
          }
        }
      }

      if (!loggedInOnce && exceptionFromLogin != null)
        throw exceptionFromLogin;

      // ResetSession has already cleared certificates by this point, so it is replaced with the
      // gathered list.
      certificates = fc;
    }

    public string BuildCertificateId(Hashtable p)
    {
      // Adds the DLL path, the current slot id and the raw slot and token identity fields to p,
      // then serialises everything with the saved PIN through CertificateIdBuilder. The caller's
      // table is changed in place. If C_GetTokenInfo fails, the token entries are stored as null.
      Utilities.SyncSet(p, "PKCS11_DLL_PATH", dllPath);
      Utilities.SyncSet(p, "PKCS11_SLOT_ID", (int)slotId);
      IntPtr slotInfoP = IntPtr.Zero;
      try
      {
        slotInfoP = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(SlotInfo)));
        this.CheckResult(getSlotInfo(slotId, slotInfoP), "C_GetSlotInfo");
        SlotInfo slotInfo = (SlotInfo)Marshal.PtrToStructure(slotInfoP, typeof(SlotInfo));

        TokenInfo tokenInfo = new TokenInfo();
        try { tokenInfo = GetTokenInfo((int)slotId); }
        catch (Exception) { }

        Utilities.SyncSet(p, "PKCS11_SLOT_DESC", slotInfo.Description);
        Utilities.SyncSet(p, "PKCS11_MANUFACTURER_ID", slotInfo.ManufacturerId);
        // Version2 keeps major and minor as one-byte arrays, so [0] takes the byte; version 2.1 is
        // stored as {2, 1}.
        Utilities.SyncSet(p, "PKCS11_HARDWARE_VERSION", new byte[] { slotInfo.HardwareVersion.Major[0], slotInfo.HardwareVersion.Minor[0] });
        Utilities.SyncSet(p, "PKCS11_FIRMWARE_VERSION", new byte[] { slotInfo.FirmwareVersion.Major[0], slotInfo.FirmwareVersion.Minor[0] });
        Utilities.SyncSet(p, "PKCS11_TOKEN_LABEL", tokenInfo.Label);
        Utilities.SyncSet(p, "PKCS11_TOKEN_MANUFACTURER_ID", tokenInfo.ManufacturerId);
        Utilities.SyncSet(p, "PKCS11_TOKEN_MODEL", tokenInfo.Model);
        Utilities.SyncSet(p, "PKCS11_SERIAL_NUMBER", tokenInfo.SerialNumber);
      }
      finally
      {
        if (slotInfoP != IntPtr.Zero)
          Marshal.FreeHGlobal(slotInfoP);
      }
      CertificateIdBuilder x = new CertificateIdBuilder();
      x.Properties = p;
      return x.Build(pin);
    }
    public void LoadCertificateFromStore(Hashtable p, string b)
    {
      // Re-establishes a certificate saved by BuildCertificateId. It reloads the library, selects
      // the saved slot and logs in with b. It refuses to go on unless the slot and token identity
      // bytes and the public PEM still match the saved properties. On success certificates holds
      // just this entry and currentKey is 0, ready for Sign. Every failure is rethrown as
      // SshException 202 with a "Failed to load certificate" prefix.
      IntPtr slotInfoP = IntPtr.Zero;
      try
      {
        try
        {
          // SetDllPath resets everything first, so this works the same on a fresh object and on
          // one already in use.
          SetDllPath((string)Utilities.SyncGet(p, "PKCS11_DLL_PATH"));
          SetSlotId((int)Utilities.SyncGet(p, "PKCS11_SLOT_ID"));
          Login(b);

          slotInfoP = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(SlotInfo)));
          this.CheckResult(getSlotInfo(slotId, slotInfoP), "C_GetSlotInfo");
          SlotInfo slotInfo = (SlotInfo)Marshal.PtrToStructure(slotInfoP, typeof(SlotInfo));
          TokenInfo tokenInfo = new TokenInfo();
          try { tokenInfo = GetTokenInfo((int)slotId); }
          catch (Exception) { }
          // The comparison is byte for byte on the untrimmed fixed-size fields, exactly as
          // BuildCertificateId stored them, so a different reader or token at the same slot number
          // fails here.
          if (!StringUtil.BytesEqual(slotInfo.Description, (byte[])Utilities.SyncGet(p, "PKCS11_SLOT_DESC")) ||
              !StringUtil.BytesEqual(slotInfo.ManufacturerId, (byte[])Utilities.SyncGet(p, "PKCS11_MANUFACTURER_ID")) ||
              !StringUtil.BytesEqual(new byte[] { slotInfo.HardwareVersion.Major[0], slotInfo.HardwareVersion.Minor[0] }, (byte[])Utilities.SyncGet(p, "PKCS11_HARDWARE_VERSION")) ||
              !StringUtil.BytesEqual(new byte[] { slotInfo.FirmwareVersion.Major[0], slotInfo.FirmwareVersion.Minor[0] }, (byte[])Utilities.SyncGet(p, "PKCS11_FIRMWARE_VERSION")))
          {
            throw new SshException(202, "Slot is not consistent");
          }
          if (!StringUtil.BytesEqual(tokenInfo.Label, (byte[])Utilities.SyncGet(p, "PKCS11_TOKEN_LABEL")) ||
              !StringUtil.BytesEqual(tokenInfo.ManufacturerId, (byte[])Utilities.SyncGet(p, "PKCS11_TOKEN_MANUFACTURER_ID")) ||
              !StringUtil.BytesEqual(tokenInfo.Model, (byte[])Utilities.SyncGet(p, "PKCS11_TOKEN_MODEL")) ||
              !StringUtil.BytesEqual(tokenInfo.SerialNumber, (byte[])Utilities.SyncGet(p, "PKCS11_SERIAL_NUMBER")))
          {
            throw new SshException(202, "Token is not consistent");
          }
          byte[] id = ((byte[])Utilities.SyncGet(p, "PKCS11_KEY_ID"));
          string subject1 = (string)Utilities.SyncGet(p, "PKCS11_CERT_NAME");
          byte[] subject = ((Utilities.SyncContains(p, "PKCS11_CERT_SUBJECT")) ? (byte[])Utilities.SyncGet(p, "PKCS11_CERT_SUBJECT") : new byte[] { });
          string certKey = (string)Utilities.SyncGet(p, "PKCS11_PUBLIC_KEY_PEM");
          // GetPublicKeyPemById prefers the certificate PEM for this id and falls back to a public
          // key PEM. The saved value came from LoadCertificates as certificate PEM, so a match
          // normally requires the same certificate to still be on the token.
          string keyvalue = GetPublicKeyPemById(id);
          if (!certKey.Equals(keyvalue))
            throw new SshException(202, "Invalid PKCS#11 certificate store");

          currentKey = -1;

          ulong[] hKeys = new ulong[2];
          // hKeys[0] receives the public key handle and hKeys[1] the private one, each found by
          // id, then subject, then label. A missing public key means no match. A missing private
          // key is left for GetPrivateKeyHandle to reject when signing.
          FindKeyPair(id, subject, StringUtil.GetBytes(subject1), hKeys);

          if (hKeys[0] != 0)
          {
            certificates.Clear();
            // LoadCertificates stores the certificate object's handle under this name, while this
            // path stores the public key object's handle.
            Utilities.SyncSet(p, "PKCS11_PUBLIC_KEY_HANDLE", hKeys[0]);
            Utilities.SyncSet(p, "PKCS11_PRIVATE_KEY_HANDLE", hKeys[1]);
            CertificateContext cert = new CertificateContext(20, BuildCertificateId(p), b, "*");
            certificates.Add(cert);
            currentKey = 0;
          }
          if (currentKey < 0)
            throw new SshException(202, "No matched found");
        }
        catch (Exception ex)
        {
          throw new SshException(202, "Failed to load certificate: " + SshException.GetMessage(ex));
        }
      }
      finally
      {
        if (slotInfoP != IntPtr.Zero)
          Marshal.FreeHGlobal(slotInfoP);
      }
    }
    public void LoadCertificate(CertificateContext p)
    {
      if (!p.IsPkcs11()) throw new SshException(202, "Cannot load a non-PKCS#11 certificate");
      LoadCertificateFromStore(p.GetProperties(), p.GetPassword());
    }
    /// <summary>
    /// Signs dataToSign with the private key of certificates[currentKey], using mechanismType and
    /// algorithmParameter, and leaves the result in signature.
    /// </summary>
    public void Sign()
    {
      CheckDllPath();
      if (!loggedIn)
        throw new SshException(202, "Please login first.");

      if (currentKey < 0)
        throw new SshException(202, "No key is selected for the sign operation");

      // signature is emptied first, so a failure leaves it empty rather than holding an older
      // result.
      signature = SessionBase.emptyBytes;

      IntPtr hkey = new IntPtr((long)GetPrivateKeyHandle(currentKey));
      Mechanism mb = new Mechanism();
      IntPtr pMb = IntPtr.Zero;
      IntPtr pSignature = IntPtr.Zero;

      try
      {
        mb = CreateMechanism(mechanismType, algorithmParameter);
        pMb = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(Mechanism)));

        Marshal.StructureToPtr(mb, pMb, false);
        int ret = signInit(sessionHandle, pMb, hkey);
        this.CheckResult(ret, "C_SignInit");

        IntPtr outlen = IntPtr.Zero;
        // The first C_Sign call passes no output buffer and only learns the signature length, for
        // example 256 bytes for a 2048-bit RSA key. The second call writes into a buffer of that
        // size and sets outlen to the bytes actually written, which is what gets copied.
        ret = sign(sessionHandle, dataToSign, new IntPtr(dataToSign.Length), IntPtr.Zero, ref outlen);
        this.CheckResult(ret, "C_Sign");
        pSignature = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(byte)) * (int)outlen);

        ret = sign(sessionHandle, dataToSign, new IntPtr(dataToSign.Length), pSignature, ref outlen);
        this.CheckResult(ret, "C_Sign");

        signature = new byte[(int)outlen];
        Marshal.Copy(pSignature, signature, 0, (int)outlen);
      }
      finally
      {
        // The mechanism parameter, the mechanism struct and the signature buffer are all unmanaged
        // memory, freed here whether or not signing succeeded.
        if (mb.Parameter != IntPtr.Zero)
          Marshal.FreeHGlobal(mb.Parameter);
        if (pMb != IntPtr.Zero)
          Marshal.FreeHGlobal(pMb);
        if (pSignature != IntPtr.Zero)
          Marshal.FreeHGlobal(pSignature);
      }
    }
    // ************************************************
    //            EVENT TRIGGERS / CALLBACKS 
    // ************************************************
    public void NotifySlot(int p, string a, string b, bool c, string d, string e, string f)
    {
      // Forwards slot details to the log sink if the constructor received one; nothing else
      // records them.
      if (logSink != null) { logSink.OnSlotInfo(p, a, b, c, d, e, f); }
    }

    /// <summary>
    /// Reports slot p to the log sink and then to SlotChanged subscribers; a is 0 for a slot
    /// holding a token and nonzero otherwise.
    /// </summary>
    public void RaiseSlotEvent(int p, int a)
    {
      if (logSink != null) { logSink.OnSlotEvent(p, a); }
      EventHandler<DeviceChangedEventArgs> handler = SlotChanged;
      if (handler != null)
      {
        DeviceChangedEventArgs e = new DeviceChangedEventArgs();
        // a = 0 means the slot now holds a token.
        e.SlotId = p; e.IsPresent = (a == 0);
        handler(this, e);
      }
    }
    /// <summary>
    /// Without a log sink, status reports are dropped.
    /// </summary>
    public override void NotifyStatus(int p, string a) { if (logSink != null) { logSink.OnStatus(p, a); } }
    public void NotifyKeyFound(byte[] p, string a, byte[] b, string e, int f, int g) { if (logSink != null) { logSink.OnKeyFound(p, a, b, e, f, g); } }
    // ************************************************
    //            PRIVATE FUNCTIONS
    // ************************************************
    private static readonly IntPtr InvalidSlot = new IntPtr(-1);
    /// <summary>
    /// Reads CK_TOKEN_INFO for a slot into an unmanaged buffer, copies it into a TokenInfo and
    /// frees the buffer. A failing call throws through CheckResult; the callers here catch that and
    /// treat token info as optional.
    /// </summary>
    private TokenInfo GetTokenInfo(int iSlotID)
    {
      TokenInfo tokenInfo = new TokenInfo();
      IntPtr pToken = IntPtr.Zero;
      try
      {
        pToken = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(TokenInfo)));
        int ret = getTokenInfo(new IntPtr(iSlotID), pToken);
        this.CheckResult(ret, "C_GetTokenInfo");
        tokenInfo = (TokenInfo)Marshal.PtrToStructure(pToken, typeof(TokenInfo));
      }
      finally
      {
        if (pToken != IntPtr.Zero)
          Marshal.FreeHGlobal(pToken);
      }
      return tokenInfo;
    }

    /// <summary>
    /// Resources are released only on the disposing path; with p false nothing is done here.
    /// </summary>
    public override void Dispose(bool p)
    {
      if (p)
        Reset();
    }

    /// <summary>
    /// Polls the library for slot events until stopMonitoring is set. Flags value 1 is
    /// CKF_DONT_BLOCK, so C_WaitForSlotEvent returns at once. A return of 8, CKR_NO_EVENT in
    /// ErrorNames, makes the thread sleep 200 ms before asking again. Any other nonzero code loops
    /// again without sleeping.
    /// </summary>
    private void MonitorSlots()
    {
      uint slot = 0;
      while (!stopMonitoring)
      {
        int ret = waitForSlotEvent(new IntPtr(1), ref slot, IntPtr.Zero);
        if (ret == 8)
        {
          System.Threading.Thread.Sleep(200);
        }
        else if (ret == 0)
        {
          // The first call counts all slots so the array is large enough; the second fills it with
          // only the slots holding a token and updates count. Example: slots 0, 1 and 2 exist,
          // tokens sit in 0 and 2, and the event is for slot 2; the list is {0, 2}, so present is
          // true.
          IntPtr count = IntPtr.Zero;
          getSlotList(false, null, ref count);
          // When the library reports no slots at all, no event is raised.
          if (count == IntPtr.Zero)
            continue;
          uint[] slotList = new uint[(int)count];
          getSlotList(true, slotList, ref count);
          bool present = false;
          for (int i = 0; i < (int)count; i++)
          {
            if (slotList[i] == slot)
            {
              present = true;
              break;
            }
          }
          // The second argument is 0 when the slot holds a token and 1 when it does not, as in
          // Pkcs11Token, which maps 0 to its present flag.
          RaiseSlotEvent((int)slot, present ? 0 : 1);
        }
      }
    }

    /// <summary>
    /// Unloads any previous library through Reset, then loads dllPath and binds each C_ entry point
    /// listed below; a library missing any one of them is rejected.
    /// </summary>
    private void InitializeLibrary()
    {
      Reset();
      // An empty path leaves the object reset with no library loaded.
      if (StringUtil.IsNullOrEmpty(dllPath)) return;
      try
      {
        libraryHandle = LoadLibrary(dllPath);
        if (libraryHandle == IntPtr.Zero)
          throw new SshException(0, "Failed to load PKCS11 library (" + dllPath + ").");

        initialize = GetFunction<InitializeFunction>("C_Initialize");
        finalize = GetFunction<FinalizeFunction>("C_Finalize");
        getSlotList = GetFunction<GetSlotListFunction>("C_GetSlotList");
        getSlotInfo = GetFunction<GetSlotInfoFunction>("C_GetSlotInfo");
        openSession = GetFunction<OpenSessionFunction>("C_OpenSession");
        closeSession = GetFunction<CloseSessionFunction>("C_CloseSession");
        login = GetFunction<LoginFunction>("C_Login");
        logout = GetFunction<LogoutFunction>("C_Logout");
        findObjectsInit = GetFunction<FindObjectsInitFunction>("C_FindObjectsInit");
        findObjects = GetFunction<FindObjectsFunction>("C_FindObjects");
        findObjectsFinal = GetFunction<FindObjectsFinalFunction>("C_FindObjectsFinal");
        getAttributeValue = GetFunction<GetAttributeValueFunction>("C_GetAttributeValue");
        getTokenInfo = GetFunction<GetTokenInfoFunction>("C_GetTokenInfo");
        signInit = GetFunction<SignInitFunction>("C_SignInit");
        sign = GetFunction<SignFunction>("C_Sign");
        verifyInit = GetFunction<VerifyInitFunction>("C_VerifyInit");
        verify = GetFunction<VerifyFunction>("C_Verify");
        encryptInit = GetFunction<EncryptInitFunction>("C_EncryptInit");
        encrypt = GetFunction<EncryptFunction>("C_Encrypt");
        decryptInit = GetFunction<DecryptInitFunction>("C_DecryptInit");
        decrypt = GetFunction<DecryptFunction>("C_Decrypt");
        signEncryptUpdate = GetFunction<SignEncryptUpdateFunction>("C_SignEncryptUpdate");
        decryptVerifyUpdate = GetFunction<DecryptVerifyUpdateFunction>("C_DecryptVerifyUpdate");
        generateKey = GetFunction<GenerateKeyFunction>("C_GenerateKey");
        generateKeyPair = GetFunction<GenerateKeyPairFunction>("C_GenerateKeyPair");
        wrapKey = GetFunction<WrapKeyFunction>("C_WrapKey");
        unwrapKey = GetFunction<UnwrapKeyFunction>("C_UnwrapKey");
        destroyObject = GetFunction<DestroyObjectFunction>("C_DestroyObject");
        waitForSlotEvent = GetFunction<WaitForSlotEventFunction>("C_WaitForSlotEvent");

        // C_Initialize is called with null arguments. A return of 401, which is 0x191 or
        // CKR_CRYPTOKI_ALREADY_INITIALIZED in ErrorNames, is accepted so that a library already
        // initialised in this process can still be used.
        int ret = initialize(IntPtr.Zero);
        if (ret != 0 && ret != 401)
          throw new SshException(900, "Failed to initialize the PKCS#11 library, ErrroCode: " + ret.ToString());
      }
      catch (Exception ex)
      {
        // Clearing dllPath makes CheckDllPath reject later calls, and the loaded DLL is freed
        // before the error is rethrown wrapped in an SshException.
        dllPath = "";
        if (libraryHandle != IntPtr.Zero)
        {
          FreeLibrary(libraryHandle);
          libraryHandle = IntPtr.Zero;
        }
        throw new SshException(ex);
      }
    }

    /// <summary>
    /// Looks up name in the loaded DLL and wraps its address in delegate type T; the Cdecl
    /// attribute on each delegate type sets the calling convention. A missing export throws code
    /// 202 naming the function.
    /// </summary>
    private T GetFunction<T>(string name) where T : class
    {
      IntPtr proc = GetProcAddress(libraryHandle, name);
      if (proc == IntPtr.Zero)
        throw new SshException(202, "Invalid library: Cannot load " + name + " function.");
      return (T)(object)Marshal.GetDelegateForFunctionPointer(proc, typeof(T));
    }

    private void CheckDllPath()
    {
      if (StringUtil.IsNullOrEmpty(dllPath))
        throw new SshException(202, "Please set DllPath first.");
    }

    /// <summary>
    /// Names for the standard PKCS#11 return codes, used only by CheckResult to build readable
    /// messages.
    /// </summary>
    private static readonly Dictionary<int, string> ErrorNames = new Dictionary<int, string>
    {
      { 0x001, "CKR_CANCEL" },
      { 0x002, "CKR_HOST_MEMORY" },
      { 0x003, "CKR_SLOT_ID_INVALID" },
      { 0x005, "CKR_GENERAL_ERROR" },
      { 0x006, "CKR_FUNCTION_FAILED" },
      { 0x007, "CKR_ARGUMENTS_BAD" },
      { 0x008, "CKR_NO_EVENT" },
      { 0x009, "CKR_NEED_TO_CREATE_THREADS" },
      { 0x00A, "CKR_CANT_LOCK" },
      { 0x010, "CKR_ATTRIBUTE_READ_ONLY" },
      { 0x011, "CKR_ATTRIBUTE_SENSITIVE" },
      { 0x012, "CKR_ATTRIBUTE_TYPE_INVALID" },
      { 0x013, "CKR_ATTRIBUTE_VALUE_INVALID" },
      { 0x020, "CKR_DATA_INVALID" },
      { 0x021, "CKR_DATA_LEN_RANGE" },
      { 0x030, "CKR_DEVICE_ERROR" },
      { 0x031, "CKR_DEVICE_MEMORY" },
      { 0x032, "CKR_DEVICE_REMOVED" },
      { 0x040, "CKR_ENCRYPTED_DATA_INVALID" },
      { 0x041, "CKR_ENCRYPTED_DATA_LEN_RANGE" },
      { 0x050, "CKR_FUNCTION_CANCELED" },
      { 0x051, "CKR_FUNCTION_NOT_PARALLEL" },
      { 0x054, "CKR_FUNCTION_NOT_SUPPORTED" },
      { 0x060, "CKR_KEY_HANDLE_INVALID" },
      { 0x062, "CKR_KEY_SIZE_RANGE" },
      { 0x063, "CKR_KEY_TYPE_INCONSISTENT" },
      { 0x064, "CKR_KEY_NOT_NEEDED" },
      { 0x065, "CKR_KEY_CHANGED" },
      { 0x066, "CKR_KEY_NEEDED" },
      { 0x067, "CKR_KEY_INDIGESTIBLE" },
      { 0x068, "CKR_KEY_FUNCTION_NOT_PERMITTED" },
      { 0x069, "CKR_KEY_NOT_WRAPPABLE" },
      { 0x06A, "CKR_KEY_UNEXTRACTABLE" },
      { 0x070, "CKR_MECHANISM_INVALID" },
      { 0x071, "CKR_MECHANISM_PARAM_INVALID" },
      { 0x082, "CKR_OBJECT_HANDLE_INVALID" },
      { 0x090, "CKR_OPERATION_ACTIVE" },
      { 0x091, "CKR_OPERATION_NOT_INITIALIZED" },
      { 0x0A0, "CKR_PIN_INCORRECT" },
      { 0x0A1, "CKR_PIN_INVALID" },
      { 0x0A2, "CKR_PIN_LEN_RANGE" },
      { 0x0A3, "CKR_PIN_EXPIRED" },
      { 0x0A4, "CKR_PIN_LOCKED" },
      { 0x0B0, "CKR_SESSION_CLOSED" },
      { 0x0B1, "CKR_SESSION_COUNT" },
      { 0x0B3, "CKR_SESSION_HANDLE_INVALID" },
      { 0x0B4, "CKR_SESSION_PARALLEL_NOT_SUPPORTED" },
      { 0x0B5, "CKR_SESSION_READ_ONLY" },
      { 0x0B6, "CKR_SESSION_EXISTS" },
      { 0x0B7, "CKR_SESSION_READ_ONLY_EXISTS" },
      { 0x0B8, "CKR_SESSION_READ_WRITE_SO_EXISTS" },
      { 0x0C0, "CKR_SIGNATURE_INVALID" },
      { 0x0C1, "CKR_SIGNATURE_LEN_RANGE" },
      { 0x0D0, "CKR_TEMPLATE_INCOMPLETE" },
      { 0x0D1, "CKR_TEMPLATE_INCONSISTENT" },
      { 0x0E0, "CKR_TOKEN_NOT_PRESENT" },
      { 0x0E1, "CKR_TOKEN_NOT_RECOGNIZED" },
      { 0x0E2, "CKR_TOKEN_WRITE_PROTECTED" },
      { 0x0F0, "CKR_UNWRAPPING_KEY_HANDLE_INVALID" },
      { 0x0F1, "CKR_UNWRAPPING_KEY_SIZE_RANGE" },
      { 0x0F2, "CKR_UNWRAPPING_KEY_TYPE_INCONSISTENT" },
      { 0x100, "CKR_USER_ALREADY_LOGGED_IN" },
      { 0x101, "CKR_USER_NOT_LOGGED_IN" },
      { 0x102, "CKR_USER_PIN_NOT_INITIALIZED" },
      { 0x103, "CKR_USER_TYPE_INVALID" },
      { 0x104, "CKR_USER_ANOTHER_ALREADY_LOGGED_IN" },
      { 0x105, "CKR_USER_TOO_MANY_TYPES" },
      { 0x110, "CKR_WRAPPED_KEY_INVALID" },
      { 0x112, "CKR_WRAPPED_KEY_LEN_RANGE" },
      { 0x113, "CKR_WRAPPING_KEY_HANDLE_INVALID" },
      { 0x114, "CKR_WRAPPING_KEY_SIZE_RANGE" },
      { 0x115, "CKR_WRAPPING_KEY_TYPE_INCONSISTENT" },
      { 0x120, "CKR_RANDOM_SEED_NOT_SUPPORTED" },
      { 0x121, "CKR_RANDOM_NO_RNG" },
      { 0x130, "CKR_DOMAIN_PARAMS_INVALID" },
      { 0x150, "CKR_BUFFER_TOO_SMALL" },
      { 0x160, "CKR_SAVED_STATE_INVALID" },
      { 0x170, "CKR_INFORMATION_SENSITIVE" },
      { 0x180, "CKR_STATE_UNSAVEABLE" },
      { 0x190, "CKR_CRYPTOKI_NOT_INITIALIZED" },
      { 0x191, "CKR_CRYPTOKI_ALREADY_INITIALIZED" },
      { 0x1A0, "CKR_MUTEX_BAD" },
      { 0x1A1, "CKR_MUTEX_NOT_LOCKED" },
      { 0x1B0, "CKR_NEW_PIN_MODE" },
      { 0x1B1, "CKR_NEXT_OTP" },
      { 0x200, "CKR_FUNCTION_REJECTED" },
    };

    /// <summary>
    /// A zero return passes; any other code throws code 900. Example: 0xA0 on C_Login gives "Failed
    /// to call function C_Login: CKR_PIN_INCORRECT(0x000000A0)". Codes missing from the table are
    /// named CKR_VENDOR_DEFINED.
    /// </summary>
    private void CheckResult(int p, string a)
    {
      if (p == 0) return;
      string name;
      if (!ErrorNames.TryGetValue(p, out name))
        name = "CKR_VENDOR_DEFINED";
      throw new SshException(900, "Failed to call function " + a + ": " + name + "(0x" + p.ToString("X8") + ")");
    }

    /// <summary>
    /// Clears per-login state: the PIN, login flag, slot, signing inputs and outputs, key settings
    /// and certificates. It leaves sessionHandle, the library and the monitoring thread alone;
    /// Logout closes the session before calling it.
    /// </summary>
    private void ResetSession()
    {
      pin = "";
      loggedIn = false;
      currentKey = -1;
      slotId = InvalidSlot;
      mechanismType = 1;
      keyId = SessionBase.emptyBytes;
      keyLength = -1;
      algorithmParameter = SessionBase.emptyBytes;
      dataToSign = SessionBase.emptyBytes;
      signature = SessionBase.emptyBytes;
      certificates.Clear();
    }

    //CK Helper
    private Attribute CreateAttribute(int p, byte[] a)
    {
      // Builds a CK_ATTRIBUTE whose Value is an unmanaged copy of a; the caller owns that memory
      // and releases it with FreeAttributes. A null or empty a gives Length 0 and a zero pointer,
      // which is the form GetAttributes uses to ask for lengths.
      Attribute info = new Attribute();
      {
        info.Type = p;
        if (a != null && a.Length > 0)
        {
          info.Length = a.Length;
          info.Value = Marshal.AllocHGlobal(a.Length);
          Marshal.Copy(a, 0, info.Value, a.Length);
        }
        else
        {
          info.Length = 0;
          info.Value = IntPtr.Zero;
        }
      }
      return info;
    }

    private IntPtr MarshalAttributes(Attribute[] p)
    {
      // Lays the attributes out as one contiguous unmanaged array, the layout a C template
      // argument needs. Only the Value addresses are copied, so this array is freed with
      // FreeHGlobal while the value buffers are freed separately. In a 32-bit process the packed
      // struct is 12 bytes, so entry 2 starts at offset 24.
      IntPtr tlabelsP = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(Attribute)) * p.Length);
      long tlabelsLP = tlabelsP.ToInt64();
      for (int i = 0; i < p.Length; ++i)
      {
        IntPtr t_labelsP = new IntPtr(tlabelsLP + (i * Marshal.SizeOf(typeof(Attribute))));
        Marshal.StructureToPtr(p[i], t_labelsP, false);
      }
      return tlabelsP;
    }
    /// <summary>
    /// Frees each value buffer and zeroes the pointer in the array element itself, so a second call
    /// on the same array frees nothing twice.
    /// </summary>
    private void FreeAttributes(Attribute[] p)
    {
      for (int i = 0; i < p.Length; ++i)
      {
        if (p[i].Value != IntPtr.Zero)
          Marshal.FreeHGlobal(p[i].Value);
        p[i].Value = IntPtr.Zero;
      }
    }

    /// <summary>
    /// Copies a native attribute array back into structs, which is how lengths and buffers written
    /// by C_GetAttributeValue are picked up.
    /// </summary>
    private Attribute[] ReadAttributes(IntPtr p, int a)
    {
      Attribute[] infos = new Attribute[a];
      long infoListP = p.ToInt64();
      for (int i = 0; i < a; ++i)
      {
        IntPtr infoP = new IntPtr(infoListP + (i * Marshal.SizeOf(typeof(Attribute))));
        infos[i] = (Attribute)Marshal.PtrToStructure(infoP, typeof(Attribute));
      }
      return infos;
    }

    /// <summary>
    /// Reads attributes a of object p in two calls. The first passes null buffers, so the library
    /// writes only each length. The second passes buffers of those lengths; a 20-byte CKA_ID gets a
    /// 20-byte buffer that this call fills. The caller frees the returned Value buffers with
    /// FreeAttributes, and a nonzero code from either call throws.
    /// </summary>
    private Attribute[] GetAttributes(ulong p, int[] a)
    {
      IntPtr pListP = IntPtr.Zero;
      Attribute[] attrs = null;
      try
      {
        attrs = new Attribute[a.Length];
        for (int i = 0; i < attrs.Length; ++i)
        {
          attrs[i] = CreateAttribute(a[i], null);
        }

        IntPtr desathdle = new IntPtr((long)p);
        IntPtr count = new IntPtr(attrs.Length);

        pListP = MarshalAttributes(attrs);
        int ret = getAttributeValue(sessionHandle, desathdle, pListP, count);
        this.CheckResult(ret, "C_GetAttributeValue");

        //finish up the attrs
        Attribute[] rattrs = ReadAttributes(pListP, attrs.Length);
        for (int i = 0; i < attrs.Length; ++i)
        {
          attrs[i].Length = rattrs[i].Length;
          attrs[i].Value = Marshal.AllocHGlobal(attrs[i].Length);
        }

        // The first template array is freed and rebuilt because the attribute structs now carry
        // the new lengths and buffers.
        Marshal.FreeHGlobal(pListP);
        pListP = IntPtr.Zero;

        pListP = MarshalAttributes(attrs);
        ret = getAttributeValue(sessionHandle, desathdle, pListP, count);
        this.CheckResult(ret, "C_GetAttributeValue");

        // Reading the array again makes the returned Length match what the second call wrote.
        return ReadAttributes(pListP, attrs.Length);
      }
      finally
      {
        if (pListP != IntPtr.Zero)
        {
          Marshal.FreeHGlobal(pListP);
          pListP = IntPtr.Zero;
        }
      }
    }
    //CK Mechanism
    private Mechanism CreateMechanism(int p, byte[] a)
    {
      // Builds a CK_MECHANISM of type p with an unmanaged copy of parameter a; the caller frees
      // Parameter, as Sign does in its finally block.
      Mechanism mech = new Mechanism();
      mech.Type = new IntPtr(p);
      if (a != null && a.Length > 0)
      {
        mech.Parameter = Marshal.AllocHGlobal(a.Length);
        Marshal.Copy(a, 0, mech.Parameter, a.Length);
        mech.ParameterLength = new IntPtr(a.Length);
      }
      else
      {
        mech.Parameter = IntPtr.Zero;
        mech.ParameterLength = IntPtr.Zero;
      }
      return mech;
    }
    //CK Lookup
    private ulong[] FindObjects(Attribute[] p)
    {
      // Runs a PKCS#11 object search with template p. It calls C_FindObjectsInit, then
      // C_FindObjects one handle at a time until a call returns no handle or an error, then
      // C_FindObjectsFinal. Handles come back in the order found, and an empty array means no
      // match. The value buffers inside p stay with the caller.
      List<ulong> handles = new List<ulong>();
      int ret = 0;
      IntPtr attrsP = IntPtr.Zero;
      try
      {
        attrsP = MarshalAttributes(p);
        ret = findObjectsInit(sessionHandle, attrsP, new IntPtr(p.Length));
        this.CheckResult(ret, "C_FindObjectsInit");
      }
      finally
      {
        if (attrsP != IntPtr.Zero)
        {
          Marshal.FreeHGlobal(attrsP);
          attrsP = IntPtr.Zero;
        }
      }

      IntPtr[] handle = { IntPtr.Zero };
      IntPtr countP = IntPtr.Zero;
      // A single-element buffer is asked for one handle per call, and the loop ends as soon as
      // countP is not 1.
      IntPtr maxHandleSizeP = new IntPtr(1);

      while (true)
      {
        ret = findObjects(sessionHandle, handle, maxHandleSizeP, ref countP);
        if (ret != 0 || (long)countP != 1)
          break;
        handles.Add((ulong)(long)handle[0]);
      }
      ret = findObjectsFinal(sessionHandle);
      this.CheckResult(ret, "C_FindObjectsFinal");
      return handles.ToArray();
    }
    //Lookup
    private string FindCertificatePem(byte[] p)
    {
      // Returns the first certificate on the token with CKA_ID p, as PEM, or an empty string when
      // none matches.
      string subj = "";
      Attribute[] tlabels = null;
      try
      {
        Attribute typeInfo = CreateAttribute(CKA_CLASS, BitConverter.GetBytes(CKO_CERTIFICATE));
        Attribute doTInfo = CreateAttribute(CKA_TOKEN, new byte[] { 1 });
        Attribute keyA = CreateAttribute(CKA_ID, p);
        tlabels = new[] { typeInfo, doTInfo, keyA };

        ulong[] handle = FindObjects(tlabels);
        if (handle.Length > 0)
        {
          int[] attrCodes = { CKA_VALUE };
          Attribute[] attrs = null;
          try
          {
            attrs = GetAttributes(handle[0], attrCodes);
            byte[] pub = new byte[attrs[0].Length];
            Marshal.Copy(attrs[0].Value, pub, 0, pub.Length);
            return StringUtil.GetString(StringUtil.ToPem(pub, "CERTIFICATE"));
          }
          finally
          {
            if (attrs != null) this.FreeAttributes(attrs);
          }
        }
      }
      finally
      {
        if (tlabels != null) this.FreeAttributes(tlabels);
      }
      return subj;
    }

    private string FindPublicKeyPem(byte[] p)
    {
      // Finds the public key with CKA_ID p and renders it through GetPublicKeyPem; -1 makes that
      // method read the key type itself. The result is empty when there is no such key.
      ulong handle = this.FindKey(p, false);
      if (handle == 0) return "";
      else return GetPublicKeyPem(handle, -1);
    }
    //Lookup
    private ulong FindKey(byte[] p, bool a)
    {
      // a true searches private keys and false public keys; the first handle found is returned, or
      // 0 when nothing matches.
      Attribute[] tlabels = null;
      try
      {
        Attribute certInfo = CreateAttribute(CKA_CLASS, BitConverter.GetBytes(a ? CKO_PRIVATE_KEY : CKO_PUBLIC_KEY));
        Attribute doTInfo = CreateAttribute(CKA_TOKEN, new byte[] { 1 });
        Attribute doKeyIdInfo = CreateAttribute(CKA_ID, p);

        tlabels = new[] { certInfo, doTInfo, doKeyIdInfo };
        ulong[] result = this.FindObjects(tlabels);
        return (ulong)((result.Length > 0) ? (long)result[0] : 0);
      }
      finally
      {
        if (tlabels != null) this.FreeAttributes(tlabels);
      }
    }
    private ulong FindObject(byte[] p, byte[] a, byte[] b, byte[] c)
    {
      // Finds an object of class p by trying three templates in turn: class plus id a, then class
      // plus subject b, then class plus label c. It returns the first handle of the first search
      // that finds anything, or 0. Example: a key whose id differs from the certificate's but
      // whose label matches is found on the third try.
      Attribute typeInfo = new Attribute(), doTInfo = new Attribute(), doKeyIdInfo = new Attribute(), subjInfo = new Attribute(), idInfo = new Attribute();
      // Starting every pointer at zero lets the finally block free only the attributes that were
      // actually allocated.
      idInfo.Value = subjInfo.Value = doKeyIdInfo.Value = doTInfo.Value = typeInfo.Value = IntPtr.Zero;
      try
      {
        typeInfo = CreateAttribute(CKA_CLASS, p);
        doTInfo = CreateAttribute(CKA_TOKEN, new byte[] { 1 });
        doKeyIdInfo = CreateAttribute(CKA_ID, a);
        subjInfo = CreateAttribute(CKA_SUBJECT, b);
        idInfo = CreateAttribute(CKA_LABEL, c);

        ulong[] result = this.FindObjects(new[] { typeInfo, doTInfo, doKeyIdInfo });
        if (result.Length > 0) return result[0];

        result = this.FindObjects(new[] { typeInfo, doTInfo, subjInfo });
        if (result.Length > 0) return result[0];

        result = this.FindObjects(new[] { typeInfo, doTInfo, idInfo });
        if (result.Length > 0) return result[0];
      }
      finally
      {
        if (typeInfo.Value != IntPtr.Zero)
          Marshal.FreeHGlobal(typeInfo.Value);
        if (doTInfo.Value != IntPtr.Zero)
          Marshal.FreeHGlobal(doTInfo.Value);
        if (doKeyIdInfo.Value != IntPtr.Zero)
          Marshal.FreeHGlobal(doKeyIdInfo.Value);
        if (subjInfo.Value != IntPtr.Zero)
          Marshal.FreeHGlobal(subjInfo.Value);
        if (idInfo.Value != IntPtr.Zero)
          Marshal.FreeHGlobal(idInfo.Value);
      }
      return 0;
    }

    private ulong FindKeyHandle(byte[] p, byte[] a, byte[] b, bool c)
    {
      // BitConverter gives the class as 4 bytes in machine order; CKO_PRIVATE_KEY (3) becomes 03
      // 00 00 00 on a little-endian machine.
      byte[] type = BitConverter.GetBytes((c ? CKO_PRIVATE_KEY : CKO_PUBLIC_KEY));
      return FindObject(type, p, a, b);
    }

    private void FindKeyPair(byte[] p, byte[] a, byte[] b, ulong[] c)
    {
      // c must be a two-element array, otherwise it is left untouched; c[0] receives the public
      // key and c[1] the private key.
      if (c == null || c.Length != 2) return;
      c[0] = FindKeyHandle(p, a, b, false);
      c[1] = FindKeyHandle(p, a, b, true);
    }

    private string GetPublicKeyPem(ulong p, int a)
    {
      int[] attrCodes;

      // Converts a public key object to PEM. a is the CKK key type when the caller knows it, and a
      // negative a means CKA_KEY_TYPE is read first. RSA keys use modulus and exponent, EC keys
      // use parameters and point, and any other type gives an empty string.
      if (a < 0)
      {//get key type
        Attribute[] keyAttr = null;
        try
        {
          attrCodes = new[] { CKA_KEY_TYPE };
          keyAttr = GetAttributes(p, attrCodes);
          a = Marshal.ReadInt32(keyAttr[0].Value);
        }
        finally
        {
          if (keyAttr != null)
            this.FreeAttributes(keyAttr);
        }
      }

      if (a == CKK_RSA)
      {
        attrCodes = new[] { CKA_MODULUS, CKA_PUBLIC_EXPONENT };
        Attribute[] keyAttr = null;
        try
        {
          keyAttr = GetAttributes(p, attrCodes);
          RSAParameters rsaParams = new RSAParameters();
          rsaParams.Modulus = new byte[keyAttr[0].Length];
          Marshal.Copy(keyAttr[0].Value, rsaParams.Modulus, 0, rsaParams.Modulus.Length);
          rsaParams.Exponent = new byte[keyAttr[1].Length];
          Marshal.Copy(keyAttr[1].Value, rsaParams.Exponent, 0, rsaParams.Exponent.Length);
          // PKCS#11 and RSAParameters both use big-endian integers, so the bytes are copied
          // unchanged before CryptoHelper trims them.
          CryptoHelper.TrimRsaParameters(ref rsaParams);
          return ChainVerifier.RsaToPublicKeyPem(rsaParams);
        }
        finally
        {
          if (keyAttr != null)
            this.FreeAttributes(keyAttr);
        }
      }
      else if (a == CKK_EC)
      {
        attrCodes = new[] { CKA_EC_PARAMS, CKA_EC_POINT };
        Attribute[] attrs = null;
        EdDsaKey pub = new EdDsaKey();
        try
        {
          attrs = GetAttributes(p, attrCodes);
          byte[] pub0 = new byte[attrs[0].Length];
          Marshal.Copy(attrs[0].Value, pub0, 0, pub0.Length);

          OidReader asn1 = new OidReader(pub0);
          asn1.ReadNext();
          // CKA_EC_PARAMS holds either explicit curve parameters, with DER tag 0x30 (SEQUENCE), or
          // a named-curve OID; either form sets the curve.
          if (asn1.GetTag() == 0x30)
          {
            StateInfo seqc = ChainVerifier.ParseSequence(asn1.ReadContent());
            pub.Curve = EcCurveNames.FromParameters(seqc);
          }
          else
          {
            pub.SetCurveOid(asn1.ReadOid());
          }
          // EC point
          {
            pub0 = new byte[attrs[1].Length];
            Marshal.Copy(attrs[1].Value, pub0, 0, pub0.Length);
            // CKA_EC_POINT is DER encoded, so the outer element is read and only its content, the
            // point itself, is kept.
            asn1 = new OidReader(pub0);
            asn1.ReadNext();
            pub.SetPublicPoint(asn1.ReadContent());
          }
          return ChainVerifier.ToPublicKeyPem(pub, true);
        }
        finally
        {
          if (attrs != null)
            this.FreeAttributes(attrs);
        }
      }
      else
        return "";
    }
    private string GetPublicKeyPemById(byte[] p)
    {
      // A null or empty id gives an empty string; otherwise the certificate PEM for the id is
      // used, with the public key PEM as the fallback.
      if (p == null || p.Length == 0) return "";
      else
      {
        string pem = this.FindCertificatePem(p);
        if (!StringUtil.IsNullOrEmpty(pem))
          return pem;
        else return this.FindPublicKeyPem(p);
      }
    }
    private ulong GetPrivateKeyHandle(int p)
    {
      // Returns the private key handle saved in the properties of certificate p. An index past the
      // list, or a saved handle of 0 because no private key was found at load time, throws code
      // 202.
      if (p >= certificates.GetCount())
        throw new SshException(202, "CurrentKey is out of the Certificate's boundary");
      CertificateContext t = ((CertificateContext)certificates.GetItem(p));
      ulong key = (ulong)Utilities.SyncGet(t.GetProperties(), "PKCS11_PRIVATE_KEY_HANDLE");
      if (key == 0)
        throw new SshException(202, "No private key is available for the current key");
      return key;
    }
    // ************************************************
    //            INTERNAL FUNCTIONS
    // ************************************************

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct Mechanism
    {
      /// <summary>
      /// Mechanism type, then a pointer to the parameter bytes, then their length, packed without
      /// padding for C_SignInit.
      /// </summary>
      public IntPtr Type;
      public IntPtr Parameter;
      public IntPtr ParameterLength;
    };

    /// <summary>
    /// Delegate types for the C_ functions bound in InitializeLibrary; each is declared Cdecl, so
    /// the delegates from GetFunction call the DLL with that convention.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate int GenerateKeyFunction(IntPtr hSession, IntPtr pMechanism, IntPtr pTemplate, IntPtr ulCount, ref IntPtr phKey);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate int GenerateKeyPairFunction(IntPtr hSession, IntPtr pMechanism, IntPtr pPublicKeyTemplate,
      IntPtr ulPublicKeyAttributeCount, IntPtr pPrivateKeyTemplate, IntPtr ulPrivateKeyAttributeCount, ref IntPtr phPublicKey, ref IntPtr phPrivateKey);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate int WrapKeyFunction(IntPtr hSession, IntPtr pMechanism, IntPtr hWrappingKey, IntPtr hKey,
      IntPtr pWrappedKey, ref IntPtr pulWrappedKeyLen);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate int WaitForSlotEventFunction(IntPtr flags, ref uint pSlot, IntPtr pReserved);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate int SignEncryptUpdateFunction(IntPtr hSession, byte[] pPart, IntPtr ulPartLen, IntPtr pEncryptedPart, ref IntPtr pulEncryptedPartLen);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate int EncryptInitFunction(IntPtr hSession, IntPtr pMechanism, IntPtr hKey);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate int EncryptFunction(IntPtr hSession, byte[] pData, IntPtr ulDataLen, IntPtr pEncryptedData, ref IntPtr pulEncryptedDataLen);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate int UnwrapKeyFunction(IntPtr hSession, IntPtr pMechanism, IntPtr hUnwrappingKey, IntPtr pWrappedKey,
      IntPtr ulWrappedKeyLen, IntPtr pTemplate, IntPtr ulAttributeCount, ref IntPtr phKey);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate int DecryptFunction(IntPtr hSession, byte[] pEncryptedData, IntPtr ulEncryptedDataLen, IntPtr pData, ref IntPtr pulDataLen);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate int DecryptInitFunction(IntPtr hSession, IntPtr pMechanism, IntPtr hKey);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate int DecryptVerifyUpdateFunction(IntPtr hSession, byte[] pEncryptedPart, IntPtr ulEncryptedPartLen, IntPtr pPart, ref IntPtr pulPartLen);

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct TokenInfo//CK_TOKEN_INFO
    {
      /// <summary>
      /// Fixed-size text fields of CK_TOKEN_INFO, padded with spaces rather than null terminated,
      /// which is why RefreshSlots trims them and LoadCertificateFromStore compares raw bytes.
      /// </summary>
      [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
      public byte[] Label;
      [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
      public byte[] ManufacturerId;
      [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
      public byte[] Model;
      [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
      public byte[] SerialNumber;
      public IntPtr Flags;
      public IntPtr MaxSessionCount;
      public IntPtr SessionCount;
      public IntPtr MaxRwSessionCount;
      public IntPtr RwSessionCount;
      public IntPtr MaxPinLength;
      public IntPtr MinPinLength;
      public IntPtr TotalPublicMemory;
      public IntPtr FreePublicMemory;
      public IntPtr TotalPrivateMemory;
      public IntPtr FreePrivateMemory;
      public Version2 HardwareVersion;
      public Version2 FirmwareVersion;
      [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
      public byte[] UtcTime;
    };

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct SlotInfo//CK_SLOT_INFO
    {
      /// <summary>
      /// A 64-byte description and a 32-byte manufacturer id, padded with spaces like the TokenInfo
      /// text; RefreshSlots reads Flags for the removable bit.
      /// </summary>
      [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
      public byte[] Description;
      [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
      public byte[] ManufacturerId;
      public int Flags;
      public Version2 HardwareVersion;
      public Version2 FirmwareVersion;
    };

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct Version2//CK_VERSION
    {
      /// <summary>
      /// Each part is a one-element byte array, which is why callers read Major[0] and Minor[0].
      /// </summary>
      [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
      public byte[] Major;
      [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
      public byte[] Minor;
    };

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate int DestroyObjectFunction(IntPtr hSession, IntPtr hObject);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate int VerifyFunction(IntPtr hSession, byte[] pData, IntPtr ulDataLen, byte[] pSignature, IntPtr ulSignatureLen);

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct Attribute//CK_ATTRIBUTE
    {
      /// <summary>
      /// Type, pointer to the value and its byte length; a zero pointer asks C_GetAttributeValue to
      /// fill in only the length.
      /// </summary>
      public int Type;
      public IntPtr Value;
      public int Length;
    };

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate int LogoutFunction(IntPtr hSession);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate int FindObjectsFinalFunction(IntPtr hSession);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate int GetAttributeValueFunction(IntPtr hSession, IntPtr hObject, IntPtr pTemplate, IntPtr ulCount);

    /// <summary>
    /// Login passes null for this notify callback.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate int NotifyCallback(uint hSession, uint slotEvent, IntPtr pApplication);

    /// <summary>
    /// tokenPresent true limits the list to slots holding a token, and a null array asks only for
    /// the count.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate int GetSlotListFunction(bool tokenPresent, uint[] pulSlotList, ref IntPtr pulCount);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate int GetTokenInfoFunction(IntPtr slotId, IntPtr pInfo);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate int SignFunction(IntPtr hSession, byte[] pData, IntPtr ulDataLen, IntPtr pSignature, ref IntPtr pulSignatureLen);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate int SignInitFunction(IntPtr hSession, IntPtr pMechanism, IntPtr hKey);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate int InitializeFunction(IntPtr pInitArgs);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate int FindObjectsInitFunction(IntPtr hSession, IntPtr pTemplate, IntPtr ulCount);

    /// <summary>
    /// The PIN is passed as a string, and Login supplies its length separately.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate int LoginFunction(IntPtr hSession, IntPtr userType, string pPin, IntPtr ulPinLen);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate int CloseSessionFunction(IntPtr hSession);

    /// <summary>
    /// phObject receives up to ulMaxObjectCount handles, and pulObjectCount receives the number
    /// actually written.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate int FindObjectsFunction(IntPtr hSession, IntPtr[] phObject, IntPtr ulMaxObjectCount, ref IntPtr pulObjectCount);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate int OpenSessionFunction(IntPtr slotId, IntPtr flags, IntPtr pApplication, NotifyCallback notify, ref IntPtr phSession);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate int FinalizeFunction(IntPtr pReserved);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate int GetSlotInfoFunction(IntPtr slotId, IntPtr pInfo);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate int VerifyInitFunction(IntPtr hSession, IntPtr pMechanism, IntPtr hKey);
  }
}

#pragma warning restore 1591
