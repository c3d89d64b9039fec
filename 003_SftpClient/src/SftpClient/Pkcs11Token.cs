/*
 * Wraps a PKCS#11 library that is loaded at run time from a DLL path. InitializeLibrary binds each
 * C_ export by name into a delegate field and calls C_Initialize, and every later operation goes
 * through those delegates. The usual order is SetDllPath, then LoadSlotList and SetSlotId, then
 * Login, then LoadCertificates or LoadCertificate to fill the certificate list, then Sign with the
 * selected key, and last Logout or Dispose. The session handle, slot id, login flag, PIN, selected
 * key index and certificate list are shared state that ClearSession and ResetState wipe. Native
 * memory for templates and mechanisms is allocated with AllocHGlobal and freed in finally blocks
 * by the method that allocates it, and an optional background thread reports slot events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Threading;

namespace SftpClient
{
    /// <summary>
    /// Derives from RecordingSession and passes config to its constructor. It overrides
    /// GetConfigValue to handle AlgorithmParameter, KeyId and KeyLength itself, and overrides
    /// Dispose to release the native library and session.
    /// </summary>
    internal sealed class Pkcs11Token : RecordingSession
    {
        #region Native methods

        /// <summary>
        /// Win32 loader imports. The handle from LoadLibrary is kept in libraryHandle,
        /// GetProcAddress reads exports from it in LoadFunction, and FreeLibrary releases it in
        /// ResetState or after a failed InitializeLibrary.
        /// </summary>
        [DllImport("kernel32", SetLastError = true)]
        internal static extern IntPtr LoadLibrary(string lib);


        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern bool FreeLibrary(IntPtr hModule);


        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern IntPtr GetProcAddress(IntPtr hModule, string proc);

        #endregion

        #region PKCS#11 definition

        /// <summary>
        /// Marks slotId as unset. SetSlotId maps any negative id to this value, and Login refuses
        /// to open a session while slotId equals it.
        /// </summary>
        private static readonly IntPtr InvalidIntPtr = new IntPtr(-1);


        #region Functions


        /// <summary>
        /// Each delegate type mirrors one C_ export and uses the Cdecl convention. Its field stays
        /// null until InitializeLibrary binds it through LoadFunction, so every operation needs a
        /// successful SetDllPath first. The public methods enforce this through CheckDllPath.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int InitializeDelegate(IntPtr pInitArgs);
        private InitializeDelegate initializeFunc = null;


        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int FinalizeDelegate(IntPtr pReserved);
        private FinalizeDelegate finalizeFunc = null;


        /// <summary>
        /// LoadSlotList calls this twice. The first call passes a null array, so the library writes
        /// only the count into pulCount. The second call passes an array of that size.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int GetSlotListDelegate(bool tokenPresent, uint[] pSlotList, ref IntPtr pulCount);
        private GetSlotListDelegate getSlotList = null;


        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int GetSlotInfoDelegate(IntPtr slotId, IntPtr pInfo);
        private GetSlotInfoDelegate getSlotInfo = null;


        /// <summary>
        /// Used only as the type of the notify parameter of OpenSessionDelegate. Login passes null
        /// for it.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int NotifyCallbackDelegate(uint hSession, uint eventType, IntPtr pApplication);


        /// <summary>
        /// phSession is passed by reference, so Login can let the library write the new handle
        /// straight into the sessionHandle field.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int OpenSessionDelegate(IntPtr slotID, IntPtr flags, IntPtr pApplication, NotifyCallbackDelegate notify, ref IntPtr phSession);
        private OpenSessionDelegate openSession = null;


        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int CloseSessionDelegate(IntPtr hSession);
        private CloseSessionDelegate closeSession = null;


        /// <summary>
        /// Login passes the character count of the PIN as ulPinLen, next to the PIN string itself.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int LoginDelegate(IntPtr hSession, IntPtr userType, string pPin, IntPtr ulPinLen);
        private LoginDelegate login = null;


        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int LogoutDelegate(IntPtr hSession);
        private LogoutDelegate logout = null;


        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int FindObjectsInitDelegate(IntPtr hSession, IntPtr pTemplate, IntPtr ulCount);
        private FindObjectsInitDelegate findObjectsInit = null;


        /// <summary>
        /// FindObjects passes a one-element array and a maximum of 1, so each call yields at most
        /// one handle through phObject and pulObjectCount.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int FindObjectsDelegate(IntPtr hSession, IntPtr[] phObject, IntPtr ulMaxObjectCount, ref IntPtr pulObjectCount);
        private FindObjectsDelegate findObjects = null;


        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int FindObjectsFinalDelegate(IntPtr hSession);
        private FindObjectsFinalDelegate findObjectsFinal = null;


        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int GetAttributeValueDelegate(IntPtr hSession, IntPtr hObject, IntPtr pTemplate, IntPtr ulCount);
        private GetAttributeValueDelegate getAttributeValue = null;


        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int GetTokenInfoDelegate(IntPtr slotId, IntPtr pInfo);
        private GetTokenInfoDelegate getTokenInfo = null;


        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int SignInitDelegate(IntPtr hSession, IntPtr pMechanism, IntPtr hKey);
        private SignInitDelegate signInit = null;


        /// <summary>
        /// pSignature is a raw pointer, so Sign can pass IntPtr.Zero on the first call to learn the
        /// length and then pass a buffer of that length.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int SignDelegate(IntPtr hSession, [In] byte[] pData, IntPtr ulDataLen, IntPtr pSignature, ref IntPtr pulSignatureLen);
        private SignDelegate sign = null;


        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int VerifyInitDelegate(IntPtr hSession, IntPtr pMechanism, IntPtr hKey);
        private VerifyInitDelegate verifyInit = null;


        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int VerifyDelegate(IntPtr hSession, [In] byte[] pData, IntPtr ulDataLen, [In] byte[] pSignature, IntPtr ulSignatureLen);
        private VerifyDelegate verify = null;


        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int EncryptInitDelegate(IntPtr hSession, IntPtr pMechanism, IntPtr hKey);
        private EncryptInitDelegate encryptInit = null;


        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int EncryptDelegate(IntPtr hSession, [In] byte[] pEncryptedData, IntPtr ulEncryptedDataLen, IntPtr pData, ref IntPtr pulDataLen);
        private EncryptDelegate encrypt = null;


        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int DecryptInitDelegate(IntPtr hSession, IntPtr pMechanism, IntPtr hKey);
        private DecryptInitDelegate decryptInit = null;


        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int DecryptDelegate(IntPtr hSession, [In] byte[] pEncryptedData, IntPtr ulEncryptedDataLen, IntPtr pData, ref IntPtr pulDataLen);
        private DecryptDelegate decrypt = null;


        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int SignEncryptUpdateDelegate(IntPtr hSession, [In] byte[] pPart, IntPtr ulPartLen, IntPtr pEncryptedPart, ref IntPtr pulEncryptedPartLen);
        private SignEncryptUpdateDelegate signEncryptUpdate = null;


        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int DecryptVerifyUpdateDelegate(IntPtr hSession, [In] byte[] pEncrypedPart, IntPtr ulEncryptedPartLen, IntPtr pPart, ref IntPtr pulPartLen);
        private DecryptVerifyUpdateDelegate decryptVerifyUpdate = null;


        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int GenerateKeyDelegate(IntPtr hSession, IntPtr pMechanism, IntPtr pTemplate, IntPtr ulCount, ref IntPtr phKey);
        private GenerateKeyDelegate generateKey = null;


        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int GenerateKeyPairDelegate(IntPtr hSession, IntPtr pMechanism,
            IntPtr pPublicKeyTemplate, IntPtr ulPublicKeyAttributeCount, IntPtr pPrivateKeyTemplate, IntPtr privateKeyAttributeCount,
            ref IntPtr phPublicKey, ref IntPtr phPrivateKey);
        private GenerateKeyPairDelegate generateKeyPair = null;


        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int WrapKeyDelegate(IntPtr hSession, IntPtr pMechanism, IntPtr hWrappingKey, IntPtr hKey, IntPtr pWrappedKey, ref IntPtr pulWrappedKeyLen);
        private WrapKeyDelegate wrapKey = null;


        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int UnwrapKeyDelegate(IntPtr hSession, IntPtr pMechanism, IntPtr hUnwrappingKey, IntPtr pWrappedKey, IntPtr ulWrappedKeyLen, IntPtr pTemplate, IntPtr ulAttributeCount, ref IntPtr phKey);
        private UnwrapKeyDelegate unwrapKey = null;


        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int DestroyObjectDelegate(IntPtr hSession, IntPtr hObject);
        private DestroyObjectDelegate destroyObject = null;


        /// <summary>
        /// PollSlotEvents calls this with flags 1. It treats result 8 (CKR_NO_EVENT) as nothing to
        /// report and sleeps before asking again.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int WaitForSlotEventDelegate(IntPtr flags, ref uint pSlot, IntPtr pReserved);
        private WaitForSlotEventDelegate waitForSlotEvent = null;

        #endregion


        #region Data types


        /// <summary>
        /// One entry of an attribute template for C_FindObjectsInit and C_GetAttributeValue: the
        /// attribute type, a pointer to the value bytes, and their length. MarshalTemplate writes
        /// arrays of it back to back and ReadTemplate reads them back. ValuePointer is native
        /// memory owned by whoever built the entry and is released by FreeAttributes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct AttributeTemplate
        {
            public int Type;
            public IntPtr ValuePointer;
            public int ValueLength;
        }


        /// <summary>
        /// Marshal.PtrToStructure copies this straight out of the buffer filled by C_GetSlotInfo.
        /// LoadSlotList tests bit value 2 of Flags as the removable marker, and
        /// ValidateAndLoadCertificate compares the text and version fields byte for byte.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct SlotInfo
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public byte[] Description;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public byte[] ManufacturerId;
            public int Flags;
            public VersionInfo HardwareVersion;
            public VersionInfo FirmwareVersion;
        }


        /// <summary>
        /// Filled by GetTokenInfo. Only Label, ManufacturerId, Model and SerialNumber are read
        /// here, for slot listings, token metadata and the consistency check. When C_GetTokenInfo
        /// fails, callers keep default(TokenInfo), whose array fields are null.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct TokenInfo
        {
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
            public VersionInfo HardwareVersion;
            public VersionInfo FirmwareVersion;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[] UtcTime;
        }


        /// <summary>
        /// Each part is a one-byte array, so callers read Major[0] and Minor[0] to build the
        /// two-byte version values that are stored in and compared against the token metadata.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct VersionInfo
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
            public byte[] Major;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
            public byte[] Minor;
        }


        /// <summary>
        /// Mechanism block for C_SignInit: the mechanism number plus optional parameter bytes.
        /// CreateMechanism allocates ParameterPointer, and Sign frees it after copying the block
        /// into its own native buffer.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct SignMechanism
        {
            public IntPtr Mechanism;
            public IntPtr ParameterPointer;
            public IntPtr ParameterLength;
        }

        #endregion


        #endregion

        /// <summary>
        /// Maps PKCS#11 return codes to their CKR_ names for the messages CheckResult builds. A
        /// code missing from the table is reported as CKR_VENDOR_DEFINED, and the raw value still
        /// appears in hex.
        /// </summary>
        private static readonly Dictionary<int, string> ResultNames = new Dictionary<int, string>
        {
            { 1, "CKR_CANCEL" },
            { 2, "CKR_HOST_MEMORY" },
            { 3, "CKR_SLOT_ID_INVALID" },
            { 5, "CKR_GENERAL_ERROR" },
            { 6, "CKR_FUNCTION_FAILED" },
            { 7, "CKR_ARGUMENTS_BAD" },
            { 8, "CKR_NO_EVENT" },
            { 9, "CKR_NEED_TO_CREATE_THREADS" },
            { 10, "CKR_CANT_LOCK" },
            { 16, "CKR_ATTRIBUTE_READ_ONLY" },
            { 17, "CKR_ATTRIBUTE_SENSITIVE" },
            { 18, "CKR_ATTRIBUTE_TYPE_INVALID" },
            { 19, "CKR_ATTRIBUTE_VALUE_INVALID" },
            { 32, "CKR_DATA_INVALID" },
            { 33, "CKR_DATA_LEN_RANGE" },
            { 48, "CKR_DEVICE_ERROR" },
            { 49, "CKR_DEVICE_MEMORY" },
            { 50, "CKR_DEVICE_REMOVED" },
            { 64, "CKR_ENCRYPTED_DATA_INVALID" },
            { 65, "CKR_ENCRYPTED_DATA_LEN_RANGE" },
            { 80, "CKR_FUNCTION_CANCELED" },
            { 81, "CKR_FUNCTION_NOT_PARALLEL" },
            { 84, "CKR_FUNCTION_NOT_SUPPORTED" },
            { 96, "CKR_KEY_HANDLE_INVALID" },
            { 98, "CKR_KEY_SIZE_RANGE" },
            { 99, "CKR_KEY_TYPE_INCONSISTENT" },
            { 100, "CKR_KEY_NOT_NEEDED" },
            { 101, "CKR_KEY_CHANGED" },
            { 102, "CKR_KEY_NEEDED" },
            { 103, "CKR_KEY_INDIGESTIBLE" },
            { 104, "CKR_KEY_FUNCTION_NOT_PERMITTED" },
            { 105, "CKR_KEY_NOT_WRAPPABLE" },
            { 106, "CKR_KEY_UNEXTRACTABLE" },
            { 112, "CKR_MECHANISM_INVALID" },
            { 113, "CKR_MECHANISM_PARAM_INVALID" },
            { 130, "CKR_OBJECT_HANDLE_INVALID" },
            { 144, "CKR_OPERATION_ACTIVE" },
            { 145, "CKR_OPERATION_NOT_INITIALIZED" },
            { 160, "CKR_PIN_INCORRECT" },
            { 161, "CKR_PIN_INVALID" },
            { 162, "CKR_PIN_LEN_RANGE" },
            { 163, "CKR_PIN_EXPIRED" },
            { 164, "CKR_PIN_LOCKED" },
            { 176, "CKR_SESSION_CLOSED" },
            { 177, "CKR_SESSION_COUNT" },
            { 179, "CKR_SESSION_HANDLE_INVALID" },
            { 180, "CKR_SESSION_PARALLEL_NOT_SUPPORTED" },
            { 181, "CKR_SESSION_READ_ONLY" },
            { 182, "CKR_SESSION_EXISTS" },
            { 183, "CKR_SESSION_READ_ONLY_EXISTS" },
            { 184, "CKR_SESSION_READ_WRITE_SO_EXISTS" },
            { 192, "CKR_SIGNATURE_INVALID" },
            { 193, "CKR_SIGNATURE_LEN_RANGE" },
            { 208, "CKR_TEMPLATE_INCOMPLETE" },
            { 209, "CKR_TEMPLATE_INCONSISTENT" },
            { 224, "CKR_TOKEN_NOT_PRESENT" },
            { 225, "CKR_TOKEN_NOT_RECOGNIZED" },
            { 226, "CKR_TOKEN_WRITE_PROTECTED" },
            { 240, "CKR_UNWRAPPING_KEY_HANDLE_INVALID" },
            { 241, "CKR_UNWRAPPING_KEY_SIZE_RANGE" },
            { 242, "CKR_UNWRAPPING_KEY_TYPE_INCONSISTENT" },
            { 256, "CKR_USER_ALREADY_LOGGED_IN" },
            { 257, "CKR_USER_NOT_LOGGED_IN" },
            { 258, "CKR_USER_PIN_NOT_INITIALIZED" },
            { 259, "CKR_USER_TYPE_INVALID" },
            { 260, "CKR_USER_ANOTHER_ALREADY_LOGGED_IN" },
            { 261, "CKR_USER_TOO_MANY_TYPES" },
            { 272, "CKR_WRAPPED_KEY_INVALID" },
            { 274, "CKR_WRAPPED_KEY_LEN_RANGE" },
            { 275, "CKR_WRAPPING_KEY_HANDLE_INVALID" },
            { 276, "CKR_WRAPPING_KEY_SIZE_RANGE" },
            { 277, "CKR_WRAPPING_KEY_TYPE_INCONSISTENT" },
            { 288, "CKR_RANDOM_SEED_NOT_SUPPORTED" },
            { 289, "CKR_RANDOM_NO_RNG" },
            { 304, "CKR_DOMAIN_PARAMS_INVALID" },
            { 336, "CKR_BUFFER_TOO_SMALL" },
            { 352, "CKR_SAVED_STATE_INVALID" },
            { 368, "CKR_INFORMATION_SENSITIVE" },
            { 384, "CKR_STATE_UNSAVEABLE" },
            { 400, "CKR_CRYPTOKI_NOT_INITIALIZED" },
            { 401, "CKR_CRYPTOKI_ALREADY_INITIALIZED" },
            { 416, "CKR_MUTEX_BAD" },
            { 417, "CKR_MUTEX_NOT_LOCKED" },
            { 432, "CKR_NEW_PIN_MODE" },
            { 433, "CKR_NEXT_OTP" },
            { 512, "CKR_FUNCTION_REJECTED" }
        };

        /// <summary>
        /// Backing delegate for the slot status event. AddStatusChanged and RemoveStatusChanged
        /// update it without a lock, and RaiseStatusChanged copies it to a local before invoking
        /// it.
        /// </summary>
        private EventHandler<StatusChangedArgs> statusChanged;

        /// <summary>
        /// Path of the loaded library. InitializeLibrary resets it to an empty string on failure,
        /// so CheckDllPath then rejects further calls.
        /// </summary>
        private string dllPath = "";
        /// <summary>
        /// PIN of the current login. It is kept after Login so LoadCertificates and
        /// BuildTokenMetadata can hand it to the certificates and store they create. ClearSession
        /// empties it.
        /// </summary>
        private string pin = "";
        private IntPtr libraryHandle = IntPtr.Zero;
        private bool loggedIn = false;
        /// <summary>
        /// Session opened by C_OpenSession. IntPtr.Zero means there is no session; Logout and
        /// ResetState set it back to zero.
        /// </summary>
        private IntPtr sessionHandle = IntPtr.Zero;
        private IntPtr slotId = InvalidIntPtr;
        /// <summary>
        /// User type passed to C_Login. Besides this initializer, only ResetState assigns it, and
        /// always to 1.
        /// </summary>
        private IntPtr userType = new IntPtr(1);
        /// <summary>
        /// Mechanism number passed to C_SignInit. SetMechanism changes it and ClearSession restores
        /// it to 1.
        /// </summary>
        private int mechanism = 1;
        /// <summary>
        /// keyId and keyLength are read and written through GetConfigValue under KeyId and
        /// KeyLength, and ClearSession resets them.
        /// </summary>
        private byte[] keyId = ICharsetProvider.izg;
        private int keyLength = -1;
        /// <summary>
        /// Bytes that Sign passes as the mechanism parameter. They are set through the
        /// AlgorithmParameter branch of GetConfigValue.
        /// </summary>
        private byte[] algorithmParameter = ICharsetProvider.izg;
        private byte[] dataToSign = ICharsetProvider.izg;
        private byte[] signature = ICharsetProvider.izg;
        /// <summary>
        /// Index into certificates of the key that Sign uses; -1 means none. Only
        /// ValidateAndLoadCertificate sets a real index, and that index is always 0.
        /// </summary>
        private int currentKey = -1;
        /// <summary>
        /// Non-null exactly while polling is enabled. IsPollingEnabled relies on this.
        /// </summary>
        private Thread pollingThread = null;
        /// <summary>
        /// SetPollingEnabled(false) sets this to end the loop in PollSlotEvents. The loop checks it
        /// once per pass.
        /// </summary>
        private bool stopPolling = false;
        /// <summary>
        /// Certificates of the logged-in slot. ClearSession empties this list, and LoadAllSlots
        /// replaces it with a merged list.
        /// </summary>
        private CertificateList certificates = new CertificateList();
        private List<Pkcs11SlotInfo> slots = new List<Pkcs11SlotInfo>();
        /// <summary>
        /// Optional sink for slot, event, error and key reports. It stays null when the constructor
        /// gets an object that is not an IRecordWriter, and then every Report method does nothing.
        /// </summary>
        private IRecordWriter writer = null;

        public Pkcs11Token(object writer, object config) : base(config)
        {
            // Any other writer argument, null included, is ignored rather than rejected.
            if (writer is IRecordWriter)
            {
                this.writer = (IRecordWriter)writer;
            }
        }

        /// <summary>
        /// Lock-free add. The loop reads the field, combines the handler into it, and installs the
        /// result with CompareExchange only if the field still holds what was read. If another
        /// thread changed it in between, the loop retries with the newer value, so neither update
        /// is lost.
        /// </summary>
        public void AddStatusChanged(EventHandler<StatusChangedArgs> handler)
        {
            EventHandler<StatusChangedArgs> current = statusChanged;
            EventHandler<StatusChangedArgs> previous;
            do
            {
                previous = current;
                EventHandler<StatusChangedArgs> combined = (EventHandler<StatusChangedArgs>)Delegate.Combine(previous, handler);
                current = Interlocked.CompareExchange(ref statusChanged, combined, previous);
            } while (current != previous);
        }

        /// <summary>
        /// Same retry loop as AddStatusChanged, but using Delegate.Remove. Removing a handler that
        /// is not subscribed leaves the list unchanged.
        /// </summary>
        public void RemoveStatusChanged(EventHandler<StatusChangedArgs> handler)
        {
            EventHandler<StatusChangedArgs> current = statusChanged;
            EventHandler<StatusChangedArgs> previous;
            do
            {
                previous = current;
                EventHandler<StatusChangedArgs> remaining = (EventHandler<StatusChangedArgs>)Delegate.Remove(previous, handler);
                current = Interlocked.CompareExchange(ref statusChanged, remaining, previous);
            } while (current != previous);
        }

        /// <summary>
        /// Every call reloads the library. InitializeLibrary first runs ResetState, which closes
        /// any session and frees the previous library, even when the path is unchanged.
        /// </summary>
        public void SetDllPath(string path)
        {
            dllPath = path;
            InitializeLibrary();
        }

        public string GetDllPath()
        {
            return dllPath;
        }

        /// <summary>
        /// ClearSession runs first, which drops the login flag, PIN, selected key and certificate
        /// list and sets slotId to invalid before the new id is stored. It changes only managed
        /// fields, so the native session handle stays as it was.
        /// </summary>
        public void SetSlotId(int id)
        {
            ClearSession();
            // Any negative id, for example -1, becomes InvalidIntPtr, which Login then rejects.
            slotId = id < 0 ? InvalidIntPtr : new IntPtr(id);
        }

        public void SetDataToSign(byte[] data)
        {
            dataToSign = data;
        }

        public byte[] GetSignature()
        {
            return signature;
        }

        public void SetMechanism(int value)
        {
            mechanism = value;
        }

        public bool IsLoggedIn()
        {
            return loggedIn;
        }

        /// <summary>
        /// Returns at once when the state already matches, so enabling twice starts only one thread
        /// and disabling while off does nothing. Disabling sets the stop flag, waits for the thread
        /// with Join, then clears the flag so a later enable starts a fresh loop.
        /// </summary>
        public void SetPollingEnabled(bool enabled)
        {
            if (enabled == IsPollingEnabled()) return;
            if (enabled)
            {
                // The thread is a background thread, so it does not keep the process alive on
                // exit.
                pollingThread = new Thread(new ThreadStart(PollSlotEvents));
                pollingThread.IsBackground = true;
                pollingThread.Start();
            }
            else
            {
                stopPolling = true;
                // Join blocks until PollSlotEvents finishes its current pass, which can include a
                // 200 ms sleep.
                pollingThread.Join();
                stopPolling = false;
                pollingThread = null;
            }
        }

        public bool IsPollingEnabled()
        {
            return pollingThread != null;
        }

        /// <summary>
        /// Returns the list object itself, which LoadSlotList clears and refills in place.
        /// </summary>
        public List<Pkcs11SlotInfo> GetSlots()
        {
            return slots;
        }

        public CertificateList GetCertificates()
        {
            return certificates;
        }

        /// <summary>
        /// Returns the object to its unloaded state. It stops polling, drops the bound delegates,
        /// clears login and selection fields, closes the session if a handle and closeSession both
        /// exist, and frees the library. closeSession and finalizeFunc are nulled only after the
        /// session close, because that close still needs closeSession.
        /// </summary>
        public void ResetState()
        {
            SetPollingEnabled(false);
            initializeFunc = null;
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
            slotId = InvalidIntPtr;
            userType = new IntPtr(1);
            certificates.Clear();
            dataToSign = ICharsetProvider.izg;
            signature = ICharsetProvider.izg;
            keyId = ICharsetProvider.izg;
            currentKey = -1;
            SetPollingEnabled(false);
            // Only the session is closed here, and only while closeSession is still bound;
            // C_Logout is not called.
            if (sessionHandle != IntPtr.Zero && closeSession != null)
            {
                closeSession(sessionHandle);
            }
            sessionHandle = IntPtr.Zero;
            closeSession = null;
            finalizeFunc = null;
            // Exceptions from FreeLibrary are swallowed, so the handle is cleared in any case.
            if (libraryHandle != IntPtr.Zero)
            {
                try
                {
                    FreeLibrary(libraryHandle);
                }
                catch (Exception)
                {
                }
            }
            libraryHandle = IntPtr.Zero;
        }

        /// <summary>
        /// Handles three properties here and passes every other one to RecordingSession. Each
        /// branch is chosen by testing request.a with the property name. When request.U() holds,
        /// the branch returns the current value as text. Otherwise it stores the value from
        /// request.I() or request.V(), and the method returns an empty string.
        /// </summary>
        protected internal override string GetConfigValue(ChannelRequest request)
        {
            if (request.a("AlgorithmParameter"))
            {
                if (request.U()) return StringHelper.AL(algorithmParameter);
                algorithmParameter = StringHelper.Ao(request.I());
            }
            else if (request.a("KeyId"))
            {
                if (request.U()) return StringHelper.AL(keyId);
                keyId = StringHelper.Ao(request.I());
            }
            else if (request.a("KeyLength"))
            {
                if (request.U()) return keyLength.ToString();
                keyLength = request.V();
            }
            else
            {
                return base.GetConfigValue(request);
            }
            return "";
        }

        /// <summary>
        /// Repeat calls while logged in return without touching the session or PIN. Otherwise it
        /// opens a session on slotId with flags 6 and no callback, then logs in with userType.
        /// Result 256 (CKR_USER_ALREADY_LOGGED_IN) counts as success, so a token that is already
        /// logged in is accepted.
        /// </summary>
        public void Login(string userPin)
        {
            CheckDllPath();
            if (loggedIn) return;
            if (slotId == InvalidIntPtr) throw new EngineException(202, "Please set the slot id first");
            // openSession writes the new handle straight into sessionHandle. If C_OpenSession
            // fails, CheckResult throws before the login attempt.
            int result = openSession(slotId, new IntPtr(6), IntPtr.Zero, null, ref sessionHandle);
            CheckResult(result, "C_OpenSession");
            result = login(sessionHandle, userType, userPin, new IntPtr(userPin.Length));
            // When the login fails, the session just opened is closed and the handle zeroed before
            // the exception is thrown, so no session is left open.
            if (result != 0 && result != 256)
            {
                closeSession(sessionHandle);
                sessionHandle = IntPtr.Zero;
                CheckResult(result, "C_Login");
            }
            loggedIn = true;
            pin = userPin;
        }

        /// <summary>
        /// Throws when not logged in instead of returning quietly. It calls C_Logout and then
        /// C_CloseSession. If either fails, CheckResult throws and the session fields keep their
        /// values. After success, ClearSession also resets slotId, so the next Login needs a new
        /// SetSlotId.
        /// </summary>
        public void Logout()
        {
            CheckDllPath();
            if (!loggedIn) throw new EngineException(202, "Please login first");
            int result = logout(sessionHandle);
            CheckResult(result, "C_Logout");
            result = closeSession(sessionHandle);
            CheckResult(result, "C_CloseSession");
            sessionHandle = IntPtr.Zero;
            ClearSession();
        }

        /// <summary>
        /// Uses the two-call form of C_GetSlotList with tokenPresent true. The first call passes a
        /// null array so only the count comes back, and the second fills an array of exactly that
        /// size. For example, with two tokens present, count is 2, slotIds gets two entries, and
        /// each entry yields one report and one Pkcs11SlotInfo.
        /// </summary>
        public void LoadSlotList()
        {
            CheckDllPath();
            // The list is cleared before any native call, so after a failure it holds no stale
            // slots from an earlier load.
            slots.Clear();
            IntPtr count = IntPtr.Zero;
            uint[] slotIds = null;
            int result = getSlotList(true, null, ref count);
            CheckResult(result, "C_GetSlotList");
            int slotCount = count.ToInt32();
            slotIds = new uint[slotCount];
            result = getSlotList(true, slotIds, ref count);
            CheckResult(result, "C_GetSlotList");
            // Checked after both calls. When no slot has a token, this is reported as an error
            // rather than returned as an empty list.
            if (slotCount <= 0) throw new EngineException(900, "Cannot connect to token, verify a token is present.");
            for (int i = 0; i < slotCount; i++)
            {
                IntPtr slotInfoBuffer = IntPtr.Zero;
                try
                {
                    slotInfoBuffer = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(SlotInfo)));
                    result = getSlotInfo(new IntPtr((long)slotIds[i]), slotInfoBuffer);
                    CheckResult(result, "C_GetSlotInfo");
                    // Token info is optional. If C_GetTokenInfo fails, tokenInfo stays default
                    // with null arrays, and the label, model and serial below become empty
                    // strings.
                    TokenInfo tokenInfo = default(TokenInfo);
                    try
                    {
                        tokenInfo = GetTokenInfo((int)slotIds[i]);
                    }
                    catch (Exception)
                    {
                    }
                    SlotInfo slotInfo = (SlotInfo)Marshal.PtrToStructure(slotInfoBuffer, typeof(SlotInfo));
                    string description = StringHelper.b(StringHelper.AI(slotInfo.Description), new char[] { ' ' });
                    string manufacturer = StringHelper.b(StringHelper.AI(slotInfo.ManufacturerId), new char[] { ' ' });
                    long flags = slotInfo.Flags;
                    string label = tokenInfo.Label == null ? "" : StringHelper.b(StringHelper.AI(tokenInfo.Label), new char[] { ' ' });
                    string model = tokenInfo.Model == null ? "" : StringHelper.b(StringHelper.AI(tokenInfo.Model), new char[] { ' ' });
                    string serialNumber = tokenInfo.SerialNumber == null ? "" : StringHelper.b(StringHelper.AI(tokenInfo.SerialNumber), new char[] { ' ' });
                    // Bit value 2 of the slot flags is read as removable. For example, flags 7
                    // gives 7 & 2 = 2, so removable is true.
                    bool removable = (flags & 2L) != 0L;
                    ReportSlot((int)slotIds[i], description, manufacturer, removable, label, model, serialNumber);
                    slots.Add(new Pkcs11SlotInfo((int)slotIds[i], description, manufacturer, removable, label, model, serialNumber));
                }
                finally
                {
                    // The buffer is freed for each slot, also when a call throws partway through
                    // the loop. Slots added before the throw stay in the list.
                    if (slotInfoBuffer != IntPtr.Zero) Marshal.FreeHGlobal(slotInfoBuffer);
                }
            }
        }

        /// <summary>
        /// Runs two searches in the logged-in session. Token objects of class 4 are only reported
        /// to the writer. Token objects of class 1 each become a NativeCertificate in certificates.
        /// Both search templates and every attribute set read are freed in finally blocks.
        /// </summary>
        public void LoadCertificates()
        {
            CheckDllPath();
            if (!loggedIn) throw new EngineException(202, "Please login first.");
            certificates.Clear();
            AttributeTemplate[] secretKeyTemplate = null;
            try
            {
                // BitConverter.GetBytes(4) gives four bytes in machine order, so the class value
                // is passed as a 32-bit integer. The token value is the single byte 1.
                AttributeTemplate classAttribute = CreateAttribute(0, BitConverter.GetBytes(4));
                AttributeTemplate tokenAttribute = CreateAttribute(1, new byte[] { 1 });
                secretKeyTemplate = new AttributeTemplate[] { classAttribute, tokenAttribute };
                ulong[] handles = FindObjects(secretKeyTemplate);
                // Attribute types 0, 256, 258, 3 and 17 are read. Below, index 1 is read as the
                // key type, 2 as the id, 3 as the label and 4 as the value.
                int[] attributeTypes = new int[] { 0, 256, 258, 3, 17 };
                for (int i = 0; i < handles.Length; i++)
                {
                    AttributeTemplate[] attributes = null;
                    try
                    {
                        try
                        {
                            attributes = GetAttributes(handles[i], attributeTypes);
                        }
                        catch (EngineException)
                        {
                            attributes = GetAttributes(handles[i], new int[] { 0, 256, 258, 3 });
                        }
                        // Reads the first four bytes at the key type's value pointer as a 32-bit
                        // integer.
                        int keyType = Marshal.ReadInt32(attributes[1].ValuePointer);
                        byte[] id = CopyValue(attributes[2]);
                        byte[] label = CopyValue(attributes[3]);
                        byte[] value = attributes.Length > 4 ? CopyValue(attributes[4]) : new byte[0];
                        ReportKeyObject(id, StringHelper.AI(label), value, "SecretKey", keyType, -1);
                    }
                    finally
                    {
                        // Frees the value buffers that GetAttributes allocated for this object,
                        // also when an exception leaves the block.
                        if (attributes != null) FreeAttributes(attributes);
                    }
                }
            }
            finally
            {
                if (secretKeyTemplate != null) FreeAttributes(secretKeyTemplate);
            }
            AttributeTemplate[] certificateTemplate = null;
            try
            {
                AttributeTemplate classAttribute = CreateAttribute(0, BitConverter.GetBytes(1));
                AttributeTemplate tokenAttribute = CreateAttribute(1, new byte[] { 1 });
                certificateTemplate = new AttributeTemplate[] { classAttribute, tokenAttribute };
                ulong[] handles = FindObjects(certificateTemplate);
                // Indices used below: 1 is the certificate type, 2 the id, 3 the label, 4 the
                // subject and 5 the value.
                int[] attributeTypes = new int[] { 0, 128, 258, 3, 257, 17 };
                for (int i = 0; i < handles.Length; i++)
                {
                    AttributeTemplate[] attributes = null;
                    try
                    {
                        attributes = GetAttributes(handles[i], attributeTypes);
                        // An object whose id, label and subject are all empty is skipped. The
                        // continue still passes through the finally below, so its attributes are
                        // freed.
                        if (attributes[2].ValueLength <= 0 && attributes[3].ValueLength <= 0 && attributes[4].ValueLength <= 0) continue;
                        int certificateType = Marshal.ReadInt32(attributes[1].ValuePointer);
                        byte[] id = CopyValue(attributes[2]);
                        byte[] labelBytes = CopyValue(attributes[3]);
                        string label = StringHelper.AI(labelBytes);
                        byte[] subject = CopyValue(attributes[4]);
                        byte[] value = CopyValue(attributes[5]);
                        // The certificate value goes through StringHelper.D with "CERTIFICATE" and
                        // then StringHelper.AI. The result is the text stored under
                        // PKCS11_PUBLIC_KEY_PEM and reported to the writer.
                        string pem = StringHelper.AI(StringHelper.D(value, "CERTIFICATE"));
                        // Looks up the matching private key by id, then by subject, then by label.
                        // When none is found, 0 is stored, and Sign later rejects that certificate
                        // through GetPrivateKeyHandle.
                        ulong privateKeyHandle = FindKeyHandle(id, subject, labelBytes, true);
                        Hashtable properties = new Hashtable();
                        ThreadHelper.e(properties, "PKCS11_PUBLIC_KEY_PEM", pem);
                        ThreadHelper.e(properties, "PKCS11_CERT_NAME", label);
                        ThreadHelper.e(properties, "PKCS11_KEY_ID", id);
                        ThreadHelper.e(properties, "PKCS11_CERT_SUBJECT", subject);
                        ThreadHelper.e(properties, "PKCS11_PRIVATE_KEY_HANDLE", (object)privateKeyHandle);
                        ThreadHelper.e(properties, "PKCS11_PUBLIC_KEY_HANDLE", (object)handles[i]);
                        // BuildTokenMetadata adds slot and token fields to the same table and
                        // returns the exported store string. That string, together with the
                        // current PIN, becomes the certificate.
                        NativeCertificate certificate = new NativeCertificate(20, BuildTokenMetadata(properties), pin, "*");
                        certificates.Add(certificate);
                        // The index passed is the certificate's position in certificates, so the
                        // writer can refer back to it.
                        ReportKeyObject(id, label, StringHelper.Ay(pem), "PublicKey", certificateType, certificates.Count - 1);
                    }
                    finally
                    {
                        if (attributes != null) FreeAttributes(attributes);
                    }
                }
            }
            finally
            {
                if (certificateTemplate != null) FreeAttributes(certificateTemplate);
            }
        }

        /// <summary>
        /// Loads certificates from every slot with a token, or only from the slot whose id equals
        /// the parsed slot string. Each slot gets its own SetSlotId, Login and LoadCertificates,
        /// and a finally block logs out whatever happened. Errors are collected rather than thrown.
        /// The first error is rethrown only when no login succeeded; otherwise failing slots are
        /// skipped without notice.
        /// </summary>
        public void LoadAllSlots(string path, string slot, string userPin)
        {
            // ResetState runs here and again inside SetDllPath, so the library is reloaded from
            // path even if it is the same one.
            ResetState();
            Exception firstError = null;
            bool anyLogin = false;
            CertificateList allCertificates = new CertificateList();
            SetDllPath(path);
            LoadSlotList();
            // int.Parse throws for a non-numeric slot string before any slot is visited. An empty
            // slot string selects all slots.
            int slotNumber = slot.Length > 0 ? int.Parse(slot) : -1;
            for (int i = 0; i < slots.Count; i++)
            {
                if (slot.Length > 0 && slotNumber != slots[i].SlotId) continue;
                try
                {
                    try
                    {
                        SetSlotId(slots[i].SlotId);
                        Login(userPin);
                        // anyLogin is set as soon as Login returns. A slot whose certificate load
                        // fails afterwards still counts as logged in and prevents the final
                        // rethrow.
                        anyLogin = true;
                        LoadCertificates();
                        // The certificates must be copied out before Logout runs, because
                        // that call clears the per-session list.
                        allCertificates.U(certificates);
                    }
                    catch (Exception ex)
                    {
                        if (firstError == null) firstError = ex;
                    }
                }
                finally
                {
                    // Logout errors are swallowed, so one failing slot does not stop the loop over
                    // the others.
                    if (IsLoggedIn())
                    {
                        try
                        {
                            Logout();
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            if (!anyLogin && firstError != null) throw firstError;
            // Replaces the per-session list with the merged one. The last Logout has already
            // cleared the old list.
            certificates = allCertificates;
        }

        /// <summary>
        /// Adds the DLL path, slot id, slot description, manufacturer and hardware and firmware
        /// versions, plus the token's label, manufacturer, model and serial, to properties. It then
        /// exports them through Pkcs11CertificateStore with the current PIN. These keys are the
        /// ones ValidateAndLoadCertificate compares against the live token later.
        /// </summary>
        public string BuildTokenMetadata(Hashtable properties)
        {
            ThreadHelper.e(properties, "PKCS11_DLL_PATH", dllPath);
            ThreadHelper.e(properties, "PKCS11_SLOT_ID", (object)slotId.ToInt32());
            IntPtr slotInfoBuffer = IntPtr.Zero;
            try
            {
                slotInfoBuffer = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(SlotInfo)));
                // A failing C_GetSlotInfo throws here, and the finally block still frees the
                // buffer.
                CheckResult(getSlotInfo(slotId, slotInfoBuffer), "C_GetSlotInfo");
                SlotInfo slotInfo = (SlotInfo)Marshal.PtrToStructure(slotInfoBuffer, typeof(SlotInfo));
                TokenInfo tokenInfo = default(TokenInfo);
                // A token info failure is ignored. The token entries below then receive the null
                // arrays of default(TokenInfo).
                try
                {
                    tokenInfo = GetTokenInfo(slotId.ToInt32());
                }
                catch (Exception)
                {
                }
                ThreadHelper.e(properties, "PKCS11_SLOT_DESC", slotInfo.Description);
                ThreadHelper.e(properties, "PKCS11_MANUFACTURER_ID", slotInfo.ManufacturerId);
                // Versions are stored as two bytes. For example, major 2 and minor 1 become { 2, 1
                // }.
                ThreadHelper.e(properties, "PKCS11_HARDWARE_VERSION", new byte[] { slotInfo.HardwareVersion.Major[0], slotInfo.HardwareVersion.Minor[0] });
                ThreadHelper.e(properties, "PKCS11_FIRMWARE_VERSION", new byte[] { slotInfo.FirmwareVersion.Major[0], slotInfo.FirmwareVersion.Minor[0] });
                ThreadHelper.e(properties, "PKCS11_TOKEN_LABEL", tokenInfo.Label);
                ThreadHelper.e(properties, "PKCS11_TOKEN_MANUFACTURER_ID", tokenInfo.ManufacturerId);
                ThreadHelper.e(properties, "PKCS11_TOKEN_MODEL", tokenInfo.Model);
                ThreadHelper.e(properties, "PKCS11_SERIAL_NUMBER", tokenInfo.SerialNumber);
            }
            finally
            {
                if (slotInfoBuffer != IntPtr.Zero) Marshal.FreeHGlobal(slotInfoBuffer);
            }
            Pkcs11CertificateStore store = new Pkcs11CertificateStore();
            store.Properties = properties;
            return store.ExportStore(pin);
        }

        /// <summary>
        /// Reopens the library and slot recorded in properties and logs in. The certificate is
        /// accepted only if the live slot and token fields match the recorded bytes, and the
        /// token's public key PEM for the stored key id equals the stored PEM. On success,
        /// certificates holds just this one certificate and currentKey is 0. Every failure surfaces
        /// as EngineException 202 with the inner text appended.
        /// </summary>
        public void ValidateAndLoadCertificate(Hashtable properties, string userPin)
        {
            IntPtr slotInfoBuffer = IntPtr.Zero;
            try
            {
                try
                {
                    SetDllPath((string)ThreadHelper.f(properties, "PKCS11_DLL_PATH"));
                    // The stored object is unboxed to int, so PKCS11_SLOT_ID must have been stored
                    // as an int, as BuildTokenMetadata does.
                    SetSlotId((int)ThreadHelper.f(properties, "PKCS11_SLOT_ID"));
                    Login(userPin);
                    slotInfoBuffer = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(SlotInfo)));
                    CheckResult(getSlotInfo(slotId, slotInfoBuffer), "C_GetSlotInfo");
                    SlotInfo slotInfo = (SlotInfo)Marshal.PtrToStructure(slotInfoBuffer, typeof(SlotInfo));
                    TokenInfo tokenInfo = default(TokenInfo);
                    try
                    {
                        tokenInfo = GetTokenInfo(slotId.ToInt32());
                    }
                    catch (Exception)
                    {
                    }
                    // All four slot fields must match. The token check below has the same form for
                    // the four token fields.
                    if (!(StringHelper.M(slotInfo.Description, (byte[])ThreadHelper.f(properties, "PKCS11_SLOT_DESC"))
                        && StringHelper.M(slotInfo.ManufacturerId, (byte[])ThreadHelper.f(properties, "PKCS11_MANUFACTURER_ID"))
                        && StringHelper.M(new byte[] { slotInfo.HardwareVersion.Major[0], slotInfo.HardwareVersion.Minor[0] }, (byte[])ThreadHelper.f(properties, "PKCS11_HARDWARE_VERSION"))
                        && StringHelper.M(new byte[] { slotInfo.FirmwareVersion.Major[0], slotInfo.FirmwareVersion.Minor[0] }, (byte[])ThreadHelper.f(properties, "PKCS11_FIRMWARE_VERSION"))))
                        throw new EngineException(202, "Slot is not consistent");
                    if (!(StringHelper.M(tokenInfo.Label, (byte[])ThreadHelper.f(properties, "PKCS11_TOKEN_LABEL"))
                        && StringHelper.M(tokenInfo.ManufacturerId, (byte[])ThreadHelper.f(properties, "PKCS11_TOKEN_MANUFACTURER_ID"))
                        && StringHelper.M(tokenInfo.Model, (byte[])ThreadHelper.f(properties, "PKCS11_TOKEN_MODEL"))
                        && StringHelper.M(tokenInfo.SerialNumber, (byte[])ThreadHelper.f(properties, "PKCS11_SERIAL_NUMBER"))))
                        throw new EngineException(202, "Token is not consistent");
                    byte[] id = (byte[])ThreadHelper.f(properties, "PKCS11_KEY_ID");
                    string certificateName = (string)ThreadHelper.f(properties, "PKCS11_CERT_NAME");
                    // The subject entry is optional. When ThreadHelper.U is false for that key, an
                    // empty array is used instead.
                    byte[] subject = ThreadHelper.U((IDictionary)properties, (object)"PKCS11_CERT_SUBJECT") ? (byte[])ThreadHelper.f(properties, "PKCS11_CERT_SUBJECT") : new byte[0];
                    string storedPem = (string)ThreadHelper.f(properties, "PKCS11_PUBLIC_KEY_PEM");
                    // GetPublicKeyPemForId tries the certificate object with this id first and
                    // falls back to the public key object. A null or empty id yields an empty
                    // string, which matches only a stored empty PEM.
                    string tokenPem = GetPublicKeyPemForId(id);
                    if (!storedPem.Equals(tokenPem)) throw new EngineException(202, "Invalid PKCS#11 certificate store");
                    currentKey = -1;
                    // Index 0 receives the public key handle and index 1 the private key handle.
                    // FindKeyPair leaves arrays of any other length untouched.
                    ulong[] keyHandles = new ulong[2];
                    FindKeyPair(id, subject, StringHelper.Ay(certificateName), keyHandles);
                    // Only a found public key selects the certificate. The private key handle may
                    // still be 0, in which case Sign fails in GetPrivateKeyHandle.
                    if (keyHandles[0] != 0ul)
                    {
                        // Certificates loaded earlier are cleared, so the selected one sits at
                        // index 0, matching currentKey.
                        certificates.Clear();
                        ThreadHelper.e(properties, "PKCS11_PUBLIC_KEY_HANDLE", (object)keyHandles[0]);
                        ThreadHelper.e(properties, "PKCS11_PRIVATE_KEY_HANDLE", (object)keyHandles[1]);
                        NativeCertificate certificate = new NativeCertificate(20, BuildTokenMetadata(properties), userPin, "*");
                        certificates.Add(certificate);
                        currentKey = 0;
                    }
                    // currentKey was reset to -1 above, so reaching this line without a public key
                    // ends in this error.
                    if (currentKey < 0) throw new EngineException(202, "No matched found");
                }
                catch (Exception ex)
                {
                    // The exception is rewrapped as EngineException 202, with the text from
                    // EngineException.e(ex) appended to the message.
                    throw new EngineException(202, "Failed to load certificate: " + EngineException.e(ex));
                }
            }
            finally
            {
                if (slotInfoBuffer != IntPtr.Zero) Marshal.FreeHGlobal(slotInfoBuffer);
            }
        }

        /// <summary>
        /// Rejects a certificate for which certificate.cR() is false. Otherwise it validates and
        /// loads using the store properties and password the certificate carries.
        /// </summary>
        public void LoadCertificate(NativeCertificate certificate)
        {
            if (!certificate.cR()) throw new EngineException(202, "Cannot load a non-PKCS#11 certificate");
            ValidateAndLoadCertificate(certificate.GetStoreProperties(), certificate.GetStorePassword());
        }

        /// <summary>
        /// Requires a login and a selected key. It takes the private key handle from the selected
        /// certificate's properties, copies the mechanism block into native memory and calls
        /// C_SignInit. C_Sign then runs twice: first with a null output to get the length, then
        /// into a buffer of that size. Only the second call's length is copied out, so a 256-byte
        /// query that yields 255 bytes gives a 255-byte signature.
        /// </summary>
        public void Sign()
        {
            CheckDllPath();
            if (!loggedIn) throw new EngineException(202, "Please login first.");
            if (currentKey < 0) throw new EngineException(202, "No key is selected for the sign operation");
            // The previous signature is cleared first, so a failed sign leaves no stale result.
            signature = ICharsetProvider.izg;
            IntPtr keyHandle = new IntPtr((long)GetPrivateKeyHandle(currentKey));
            SignMechanism mechanismInfo = default(SignMechanism);
            IntPtr mechanismBuffer = IntPtr.Zero;
            IntPtr signatureBuffer = IntPtr.Zero;
            try
            {
                mechanismInfo = CreateMechanism(mechanism, algorithmParameter);
                mechanismBuffer = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(SignMechanism)));
                Marshal.StructureToPtr(mechanismInfo, mechanismBuffer, false);
                int result = signInit(sessionHandle, mechanismBuffer, keyHandle);
                CheckResult(result, "C_SignInit");
                IntPtr signatureLength = IntPtr.Zero;
                result = sign(sessionHandle, dataToSign, new IntPtr(dataToSign.Length), IntPtr.Zero, ref signatureLength);
                CheckResult(result, "C_Sign");
                signatureBuffer = Marshal.AllocHGlobal(signatureLength.ToInt32());
                result = sign(sessionHandle, dataToSign, new IntPtr(dataToSign.Length), signatureBuffer, ref signatureLength);
                CheckResult(result, "C_Sign");
                signature = new byte[signatureLength.ToInt32()];
                Marshal.Copy(signatureBuffer, signature, 0, signatureLength.ToInt32());
            }
            finally
            {
                // The parameter buffer is freed on its own, because StructureToPtr copied only its
                // pointer into mechanismBuffer.
                if (mechanismInfo.ParameterPointer != IntPtr.Zero) Marshal.FreeHGlobal(mechanismInfo.ParameterPointer);
                if (mechanismBuffer != IntPtr.Zero) Marshal.FreeHGlobal(mechanismBuffer);
                if (signatureBuffer != IntPtr.Zero) Marshal.FreeHGlobal(signatureBuffer);
            }
        }

        /// <summary>
        /// Forwards to the writer only when one was given. The other Report methods below follow
        /// the same rule.
        /// </summary>
        public void ReportSlot(int slot, string description, string manufacturer, bool removable, string label, string model, string serialNumber)
        {
            if (writer != null)
            {
                writer.WriteSlotInfo(slot, description, manufacturer, removable, label, model, serialNumber);
            }
        }

        /// <summary>
        /// Writes the event when a writer exists and then fires the status event. IsPresent is true
        /// only for status 0, which PollSlotEvents sends when the slot is among the slots with a
        /// token.
        /// </summary>
        public void RaiseStatusChanged(int slot, int status)
        {
            if (writer != null)
            {
                writer.WriteSlotEvent(slot, status);
            }
            // The handler is copied to a local, so a concurrent RemoveStatusChanged cannot null
            // the field between the check and the call.
            EventHandler<StatusChangedArgs> handler = statusChanged;
            if (handler != null)
            {
                StatusChangedArgs args = new StatusChangedArgs();
                args.SlotId = slot;
                args.IsPresent = status == 0;
                handler(this, args);
            }
        }

        public void ReportMessage(int code, string message)
        {
            if (writer != null)
            {
                writer.WriteError(code, message);
            }
        }

        public void ReportKeyObject(byte[] id, string label, byte[] value, string objectType, int keyType, int index)
        {
            if (writer != null)
            {
                writer.WriteKeyObject(id, label, value, objectType, keyType, index);
            }
        }

        /// <summary>
        /// Throws through CheckResult when C_GetTokenInfo fails. Callers in this file catch that
        /// and keep default values.
        /// </summary>
        private TokenInfo GetTokenInfo(int slot)
        {
            TokenInfo info = default(TokenInfo);
            IntPtr buffer = IntPtr.Zero;
            try
            {
                buffer = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(TokenInfo)));
                int result = getTokenInfo(new IntPtr(slot), buffer);
                CheckResult(result, "C_GetTokenInfo");
                info = (TokenInfo)Marshal.PtrToStructure(buffer, typeof(TokenInfo));
            }
            finally
            {
                if (buffer != IntPtr.Zero) Marshal.FreeHGlobal(buffer);
            }
            return info;
        }

        /// <summary>
        /// Native cleanup happens only when disposing is true. A call with false releases nothing.
        /// </summary>
        public override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ResetState();
            }
        }

        /// <summary>
        /// Runs on the polling thread until stopPolling is set. Each pass calls C_WaitForSlotEvent
        /// with flags 1. Result 8 sleeps 200 ms, and result 0 means the slot written to slot has
        /// changed. Presence is then decided by whether that slot is among the slots with a token,
        /// and RaiseStatusChanged gets 0 for present or 1 for absent. Any other result is ignored,
        /// and the loop repeats without sleeping.
        /// </summary>
        private void PollSlotEvents()
        {
            uint slot = 0u;
            while (!stopPolling)
            {
                int result = waitForSlotEvent(new IntPtr(1), ref slot, IntPtr.Zero);
                if (result == 8)
                {
                    Thread.Sleep(200);
                }
                else if (result == 0)
                {
                    IntPtr count = IntPtr.Zero;
                    // The count comes from a query over all slots. When it is zero, there is
                    // nothing to compare, and the pass ends without raising an event.
                    getSlotList(false, null, ref count);
                    if (count == IntPtr.Zero)
                    {
                        continue;
                    }
                    uint[] presentSlots = new uint[count.ToInt32()];
                    // The array is sized from the all-slot count. This call lists only slots with
                    // a token and updates count to that number, and the search below uses the
                    // updated count.
                    getSlotList(true, presentSlots, ref count);
                    bool present = false;
                    for (int i = 0; i < count.ToInt32(); i++)
                    {
                        if (presentSlots[i] == slot)
                        {
                            present = true;
                            break;
                        }
                    }
                    // For example, if slot 3 is reported and presentSlots holds {1, 3}, present is
                    // true and status 0 is raised.
                    RaiseStatusChanged((int)slot, present ? 0 : 1);
                }
            }
        }

        /// <summary>
        /// ResetState runs first, so any earlier library, session and polling thread are released
        /// before loading. When StringHelper.AN(dllPath) holds, the method returns after the reset
        /// with no library bound. Every listed export must resolve, so one missing function aborts
        /// the load. C_Initialize result 401 (CKR_CRYPTOKI_ALREADY_INITIALIZED) is accepted as
        /// success.
        /// </summary>
        private void InitializeLibrary()
        {
            ResetState();
            if (StringHelper.AN(dllPath)) return;
            try
            {
                libraryHandle = LoadLibrary(dllPath);
                if (libraryHandle == IntPtr.Zero) throw new EngineException(0, "Failed to load PKCS11 library (" + dllPath + ").");
                initializeFunc = LoadFunction<InitializeDelegate>("C_Initialize");
                finalizeFunc = LoadFunction<FinalizeDelegate>("C_Finalize");
                getSlotList = LoadFunction<GetSlotListDelegate>("C_GetSlotList");
                getSlotInfo = LoadFunction<GetSlotInfoDelegate>("C_GetSlotInfo");
                openSession = LoadFunction<OpenSessionDelegate>("C_OpenSession");
                closeSession = LoadFunction<CloseSessionDelegate>("C_CloseSession");
                login = LoadFunction<LoginDelegate>("C_Login");
                logout = LoadFunction<LogoutDelegate>("C_Logout");
                findObjectsInit = LoadFunction<FindObjectsInitDelegate>("C_FindObjectsInit");
                findObjects = LoadFunction<FindObjectsDelegate>("C_FindObjects");
                findObjectsFinal = LoadFunction<FindObjectsFinalDelegate>("C_FindObjectsFinal");
                getAttributeValue = LoadFunction<GetAttributeValueDelegate>("C_GetAttributeValue");
                getTokenInfo = LoadFunction<GetTokenInfoDelegate>("C_GetTokenInfo");
                signInit = LoadFunction<SignInitDelegate>("C_SignInit");
                sign = LoadFunction<SignDelegate>("C_Sign");
                verifyInit = LoadFunction<VerifyInitDelegate>("C_VerifyInit");
                verify = LoadFunction<VerifyDelegate>("C_Verify");
                encryptInit = LoadFunction<EncryptInitDelegate>("C_EncryptInit");
                encrypt = LoadFunction<EncryptDelegate>("C_Encrypt");
                decryptInit = LoadFunction<DecryptInitDelegate>("C_DecryptInit");
                decrypt = LoadFunction<DecryptDelegate>("C_Decrypt");
                signEncryptUpdate = LoadFunction<SignEncryptUpdateDelegate>("C_SignEncryptUpdate");
                decryptVerifyUpdate = LoadFunction<DecryptVerifyUpdateDelegate>("C_DecryptVerifyUpdate");
                generateKey = LoadFunction<GenerateKeyDelegate>("C_GenerateKey");
                generateKeyPair = LoadFunction<GenerateKeyPairDelegate>("C_GenerateKeyPair");
                wrapKey = LoadFunction<WrapKeyDelegate>("C_WrapKey");
                unwrapKey = LoadFunction<UnwrapKeyDelegate>("C_UnwrapKey");
                destroyObject = LoadFunction<DestroyObjectDelegate>("C_DestroyObject");
                waitForSlotEvent = LoadFunction<WaitForSlotEventDelegate>("C_WaitForSlotEvent");
                int result = initializeFunc(IntPtr.Zero);
                if (result != 0 && result != 401) throw new EngineException(900, "Failed to initialize the PKCS#11 library, ErrroCode: " + result.ToString());
            }
            catch (Exception ex)
            {
                // On any failure the path is cleared and the library freed, so CheckDllPath
                // rejects later calls. The cause is wrapped in a new EngineException.
                dllPath = "";
                if (libraryHandle != IntPtr.Zero)
                {
                    FreeLibrary(libraryHandle);
                    libraryHandle = IntPtr.Zero;
                }
                throw new EngineException(ex);
            }
        }

        /// <summary>
        /// Resolves an export by its exact name and wraps it as delegate type T. A missing export
        /// throws with the function name in the message.
        /// </summary>
        private T LoadFunction<T>(string name) where T : class
        {
            IntPtr address = GetProcAddress(libraryHandle, name);
            if (address == IntPtr.Zero) throw new EngineException(202, "Invalid library: Cannot load " + name + " function.");
            return Marshal.GetDelegateForFunctionPointer(address, typeof(T)) as T;
        }

        private void CheckDllPath()
        {
            if (StringHelper.AN(dllPath)) throw new EngineException(202, "Please set DllPath first.");
        }

        /// <summary>
        /// 0 is success. Any other value throws with the function name, the CKR name and the code
        /// as eight hex digits. For example, 160 becomes CKR_PIN_INCORRECT(0x000000A0).
        /// </summary>
        private void CheckResult(int result, string function)
        {
            if (result == 0) return;
            string name;
            if (!ResultNames.TryGetValue(result, out name)) name = "CKR_VENDOR_DEFINED";
            throw new EngineException(900, "Failed to call function " + function + ": " + name + "(0x" + result.ToString("X8") + ")");
        }

        /// <summary>
        /// Resets only managed fields; it neither logs out nor closes the native session. Callers
        /// that need those steps take them first, as Logout does.
        /// </summary>
        private void ClearSession()
        {
            pin = "";
            loggedIn = false;
            currentKey = -1;
            slotId = InvalidIntPtr;
            mechanism = 1;
            keyId = ICharsetProvider.izg;
            keyLength = -1;
            algorithmParameter = ICharsetProvider.izg;
            dataToSign = ICharsetProvider.izg;
            signature = ICharsetProvider.izg;
            certificates.Clear();
        }

        /// <summary>
        /// Copies value into newly allocated native memory owned by the returned struct. A null or
        /// empty value gives a zero pointer and length 0, which GetAttributes uses for its length
        /// query. The caller must free ValuePointer, either through FreeAttributes or directly as
        /// FindKey does.
        /// </summary>
        private AttributeTemplate CreateAttribute(int type, byte[] value)
        {
            AttributeTemplate attribute = default(AttributeTemplate);
            attribute.Type = type;
            if (value != null && value.Length != 0)
            {
                attribute.ValueLength = value.Length;
                attribute.ValuePointer = Marshal.AllocHGlobal(value.Length);
                Marshal.Copy(value, 0, attribute.ValuePointer, value.Length);
            }
            else
            {
                attribute.ValueLength = 0;
                attribute.ValuePointer = IntPtr.Zero;
            }
            return attribute;
        }

        /// <summary>
        /// Copies exactly ValueLength bytes out of native memory into a new managed array.
        /// </summary>
        private static byte[] CopyValue(AttributeTemplate attribute)
        {
            byte[] value = new byte[attribute.ValueLength];
            Marshal.Copy(attribute.ValuePointer, value, 0, value.Length);
            return value;
        }

        /// <summary>
        /// Lays the structs out back to back in one native block of size times count bytes. With
        /// Pack = 1 in a 64-bit process, each entry is 4 + 8 + 4 = 16 bytes, so three entries take
        /// 48. Only the pointers are copied, so the value buffers stay owned by the template, and
        /// the caller frees the block itself.
        /// </summary>
        private IntPtr MarshalTemplate(AttributeTemplate[] template)
        {
            int size = Marshal.SizeOf(typeof(AttributeTemplate));
            IntPtr buffer = Marshal.AllocHGlobal(size * template.Length);
            long address = buffer.ToInt64();
            for (int i = 0; i < template.Length; i++)
            {
                Marshal.StructureToPtr(template[i], new IntPtr(address + i * size), false);
            }
            return buffer;
        }

        /// <summary>
        /// Frees each value buffer and zeroes the pointer in the array, so a second call on the
        /// same array does not free anything twice.
        /// </summary>
        private void FreeAttributes(AttributeTemplate[] template)
        {
            for (int i = 0; i < template.Length; i++)
            {
                if (template[i].ValuePointer != IntPtr.Zero) Marshal.FreeHGlobal(template[i].ValuePointer);
                template[i].ValuePointer = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Reverse of MarshalTemplate. It reads count structs at the same stride, so lengths and
        /// pointers written by the library become visible.
        /// </summary>
        private AttributeTemplate[] ReadTemplate(IntPtr buffer, int count)
        {
            AttributeTemplate[] template = new AttributeTemplate[count];
            int size = Marshal.SizeOf(typeof(AttributeTemplate));
            long address = buffer.ToInt64();
            for (int i = 0; i < count; i++)
            {
                template[i] = (AttributeTemplate)Marshal.PtrToStructure(new IntPtr(address + i * size), typeof(AttributeTemplate));
            }
            return template;
        }

        /// <summary>
        /// Calls C_GetAttributeValue in two passes. The first pass uses zero pointers so the
        /// library writes each attribute's length; the second uses buffers of those lengths so it
        /// writes the values. For example, a 20-byte id comes back from the first pass as
        /// ValueLength 20, gets a 20-byte buffer, and is filled by the second pass. The returned
        /// ValuePointers are buffers allocated here, so the caller must pass the result to
        /// FreeAttributes.
        /// </summary>
        private AttributeTemplate[] GetAttributes(ulong handle, int[] types)
        {
            IntPtr templateBuffer = IntPtr.Zero;
            AttributeTemplate[] template = null;
            try
            {
                template = new AttributeTemplate[types.Length];
                for (int i = 0; i < template.Length; i++)
                {
                    template[i] = CreateAttribute(types[i], null);
                }
                IntPtr objectHandle = new IntPtr((long)handle);
                IntPtr count = new IntPtr(template.Length);
                templateBuffer = MarshalTemplate(template);
                int result = getAttributeValue(sessionHandle, objectHandle, templateBuffer, count);
                CheckResult(result, "C_GetAttributeValue");
                AttributeTemplate[] lengths = ReadTemplate(templateBuffer, template.Length);
                for (int i = 0; i < template.Length; i++)
                {
                    template[i].ValueLength = lengths[i].ValueLength;
                    template[i].ValuePointer = Marshal.AllocHGlobal(template[i].ValueLength);
                }
                // The first block is freed and rebuilt because it still holds the zero pointers.
                // The new block carries the allocated buffers.
                Marshal.FreeHGlobal(templateBuffer);
                templateBuffer = IntPtr.Zero;
                templateBuffer = MarshalTemplate(template);
                result = getAttributeValue(sessionHandle, objectHandle, templateBuffer, count);
                CheckResult(result, "C_GetAttributeValue");
                return ReadTemplate(templateBuffer, template.Length);
            }
            finally
            {
                // Frees only the template block. The value buffers belong to the returned array.
                if (templateBuffer != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(templateBuffer);
                }
            }
        }

        /// <summary>
        /// Copies the parameter bytes into new native memory whose pointer the caller must free;
        /// Sign does this in its finally block. A null or empty parameter gives a zero pointer and
        /// length.
        /// </summary>
        private SignMechanism CreateMechanism(int type, byte[] parameter)
        {
            SignMechanism mechanismInfo = default(SignMechanism);
            mechanismInfo.Mechanism = new IntPtr(type);
            if (parameter != null && parameter.Length != 0)
            {
                mechanismInfo.ParameterPointer = Marshal.AllocHGlobal(parameter.Length);
                Marshal.Copy(parameter, 0, mechanismInfo.ParameterPointer, parameter.Length);
                mechanismInfo.ParameterLength = new IntPtr(parameter.Length);
            }
            else
            {
                mechanismInfo.ParameterPointer = IntPtr.Zero;
                mechanismInfo.ParameterLength = IntPtr.Zero;
            }
            return mechanismInfo;
        }

        /// <summary>
        /// Starts a search with the template, then pulls one handle per C_FindObjects call until a
        /// call fails or returns no object, and ends the search with C_FindObjectsFinal. The
        /// template block is freed right after C_FindObjectsInit. A failing C_FindObjects ends the
        /// loop without an exception, and the handles found so far are returned.
        /// </summary>
        private ulong[] FindObjects(AttributeTemplate[] template)
        {
            List<ulong> handles = new List<ulong>();
            int result = 0;
            IntPtr templateBuffer = IntPtr.Zero;
            try
            {
                templateBuffer = MarshalTemplate(template);
                result = findObjectsInit(sessionHandle, templateBuffer, new IntPtr(template.Length));
                CheckResult(result, "C_FindObjectsInit");
            }
            finally
            {
                if (templateBuffer != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(templateBuffer);
                    templateBuffer = IntPtr.Zero;
                }
            }
            IntPtr[] found = new IntPtr[] { IntPtr.Zero };
            IntPtr foundCount = IntPtr.Zero;
            IntPtr maxCount = new IntPtr(1);
            while (true)
            {
                result = findObjects(sessionHandle, found, maxCount, ref foundCount);
                // Stops on any error or when the count is not exactly 1. With three matches, three
                // calls add handles and the fourth returns count 0.
                if (result != 0 || foundCount.ToInt64() != 1L)
                {
                    break;
                }
                handles.Add((ulong)found[0].ToInt64());
            }
            // Runs after the loop on each path that does not throw, so the session can start
            // another search.
            result = findObjectsFinal(sessionHandle);
            CheckResult(result, "C_FindObjectsFinal");
            return handles.ToArray();
        }

        /// <summary>
        /// Searches token certificate objects with the given id and converts the value of the first
        /// match the same way LoadCertificates does. With no match, the initial pem value is
        /// returned.
        /// </summary>
        private string FindCertificatePem(byte[] id)
        {
            string pem = "";
            AttributeTemplate[] template = null;
            try
            {
                AttributeTemplate classAttribute = CreateAttribute(0, BitConverter.GetBytes(1));
                AttributeTemplate tokenAttribute = CreateAttribute(1, new byte[] { 1 });
                AttributeTemplate idAttribute = CreateAttribute(258, id);
                template = new AttributeTemplate[] { classAttribute, tokenAttribute, idAttribute };
                ulong[] handles = FindObjects(template);
                if (handles.Length != 0)
                {
                    int[] types = new int[] { 17 };
                    AttributeTemplate[] attributes = null;
                    try
                    {
                        attributes = GetAttributes(handles[0], types);
                        byte[] value = CopyValue(attributes[0]);
                        return StringHelper.AI(StringHelper.D(value, "CERTIFICATE"));
                    }
                    finally
                    {
                        if (attributes != null) FreeAttributes(attributes);
                    }
                }
            }
            finally
            {
                if (template != null) FreeAttributes(template);
            }
            return pem;
        }

        /// <summary>
        /// Uses the first public key object with this id; handle 0 means none was found. Key type
        /// -1 makes GetPublicKeyPem read the type from the object.
        /// </summary>
        private string FindPublicKeyPem(byte[] id)
        {
            ulong handle = FindKeyById(id, false);
            if (handle == 0ul) return "";
            return GetPublicKeyPem(handle, -1);
        }

        /// <summary>
        /// Class 3 is used for private keys and 2 for public keys, matching FindKeyHandle. Returns
        /// the first handle found, or 0.
        /// </summary>
        private ulong FindKeyById(byte[] id, bool privateKey)
        {
            AttributeTemplate[] template = null;
            try
            {
                AttributeTemplate classAttribute = CreateAttribute(0, BitConverter.GetBytes(privateKey ? 3 : 2));
                AttributeTemplate tokenAttribute = CreateAttribute(1, new byte[] { 1 });
                AttributeTemplate idAttribute = CreateAttribute(258, id);
                template = new AttributeTemplate[] { classAttribute, tokenAttribute, idAttribute };
                ulong[] handles = FindObjects(template);
                return handles.Length != 0 ? handles[0] : 0ul;
            }
            finally
            {
                if (template != null) FreeAttributes(template);
            }
        }

        /// <summary>
        /// Runs up to three searches in order, each with class and token: by id, then by subject,
        /// then by label. It returns the first handle of the first search that finds anything, else
        /// 0. All five attributes are created up front and freed in finally, also when an early
        /// search returns. An empty id, subject or label still enters its search as a zero-length
        /// attribute.
        /// </summary>
        private ulong FindKey(byte[] keyClass, byte[] id, byte[] subject, byte[] label)
        {
            AttributeTemplate classAttribute = default(AttributeTemplate);
            AttributeTemplate tokenAttribute = default(AttributeTemplate);
            AttributeTemplate idAttribute = default(AttributeTemplate);
            AttributeTemplate subjectAttribute = default(AttributeTemplate);
            AttributeTemplate labelAttribute = default(AttributeTemplate);
            try
            {
                classAttribute = CreateAttribute(0, keyClass);
                tokenAttribute = CreateAttribute(1, new byte[] { 1 });
                idAttribute = CreateAttribute(258, id);
                subjectAttribute = CreateAttribute(257, subject);
                labelAttribute = CreateAttribute(3, label);
                ulong[] handles = FindObjects(new AttributeTemplate[] { classAttribute, tokenAttribute, idAttribute });
                if (handles.Length != 0) return handles[0];
                handles = FindObjects(new AttributeTemplate[] { classAttribute, tokenAttribute, subjectAttribute });
                if (handles.Length != 0) return handles[0];
                handles = FindObjects(new AttributeTemplate[] { classAttribute, tokenAttribute, labelAttribute });
                if (handles.Length != 0) return handles[0];
            }
            finally
            {
                if (classAttribute.ValuePointer != IntPtr.Zero) Marshal.FreeHGlobal(classAttribute.ValuePointer);
                if (tokenAttribute.ValuePointer != IntPtr.Zero) Marshal.FreeHGlobal(tokenAttribute.ValuePointer);
                if (idAttribute.ValuePointer != IntPtr.Zero) Marshal.FreeHGlobal(idAttribute.ValuePointer);
                if (subjectAttribute.ValuePointer != IntPtr.Zero) Marshal.FreeHGlobal(subjectAttribute.ValuePointer);
                if (labelAttribute.ValuePointer != IntPtr.Zero) Marshal.FreeHGlobal(labelAttribute.ValuePointer);
            }
            return 0ul;
        }

        private ulong FindKeyHandle(byte[] id, byte[] subject, byte[] label, bool privateKey)
        {
            byte[] keyClass = BitConverter.GetBytes(privateKey ? 3 : 2);
            return FindKey(keyClass, id, subject, label);
        }

        /// <summary>
        /// Fills handles[0] with the public key and handles[1] with the private key. A null array
        /// or one of another length is left untouched.
        /// </summary>
        private void FindKeyPair(byte[] id, byte[] subject, byte[] label, ulong[] handles)
        {
            if (handles == null || handles.Length != 2) return;
            handles[0] = FindKeyHandle(id, subject, label, false);
            handles[1] = FindKeyHandle(id, subject, label, true);
        }

        /// <summary>
        /// A negative keyType means the type is read from the object first. Type 0 reads two
        /// attributes into the RSAParameters modulus and exponent. Type 3 decodes the EC parameters
        /// and point. Any other type yields an empty string.
        /// </summary>
        private string GetPublicKeyPem(ulong handle, int keyType)
        {
            int[] types = null;
            if (keyType < 0)
            {
                AttributeTemplate[] keyTypeAttributes = null;
                try
                {
                    types = new int[] { 256 };
                    keyTypeAttributes = GetAttributes(handle, types);
                    keyType = Marshal.ReadInt32(keyTypeAttributes[0].ValuePointer);
                }
                finally
                {
                    if (keyTypeAttributes != null) FreeAttributes(keyTypeAttributes);
                }
            }
            if (keyType == 0)
            {
                types = new int[] { 288, 290 };
                AttributeTemplate[] rsaAttributes = null;
                try
                {
                    rsaAttributes = GetAttributes(handle, types);
                    RSAParameters parameters = default(RSAParameters);
                    parameters.Modulus = CopyValue(rsaAttributes[0]);
                    parameters.Exponent = CopyValue(rsaAttributes[1]);
                    CryptoFactory.JG(ref parameters);
                    return CertEncoder.xt(parameters);
                }
                finally
                {
                    if (rsaAttributes != null) FreeAttributes(rsaAttributes);
                }
            }
            else if (keyType == 3)
            {
                types = new int[] { 384, 385 };
                AttributeTemplate[] ecAttributes = null;
                CipherKey key = new CipherKey();
                try
                {
                    ecAttributes = GetAttributes(handle, types);
                    byte[] data = CopyValue(ecAttributes[0]);
                    Asn1Codec codec = new Asn1Codec(data);
                    codec.DecodeChildren();
                    // Tag 48 is an ASN.1 SEQUENCE, so explicit domain parameters are parsed and
                    // mapped to a curve id. Otherwise the parameters are read as an object
                    // identifier.
                    if (codec.GetLastTag() == 48)
                    {
                        EcDomainParameters domain = CertEncoder.oU(codec.ReadContent());
                        key.iva = EcKeyObject.GetCurveIdOf(domain);
                    }
                    else
                    {
                        key.dH(codec.ReadObjectIdText());
                    }
                    // The second attribute is decoded with a fresh Asn1Codec, and its content is
                    // passed to key.dd before the key is encoded.
                    data = CopyValue(ecAttributes[1]);
                    codec = new Asn1Codec(data);
                    codec.DecodeChildren();
                    key.dd(codec.ReadContent());
                    return CertEncoder.WA(key, true);
                }
                finally
                {
                    if (ecAttributes != null) FreeAttributes(ecAttributes);
                }
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// The certificate comes first and the public key second. The fallback runs only when
        /// StringHelper.AN holds for the certificate lookup's result.
        /// </summary>
        private string GetPublicKeyPemForId(byte[] id)
        {
            if (id == null || id.Length == 0) return "";
            string pem = FindCertificatePem(id);
            if (!StringHelper.AN(pem)) return pem;
            return FindPublicKeyPem(id);
        }

        /// <summary>
        /// Reads the private key handle stored with the certificate at index. An index at or past
        /// certificates.W(), or a stored handle of 0, throws. The unboxing cast needs the value to
        /// have been stored as a ulong, as LoadCertificates and ValidateAndLoadCertificate store
        /// it.
        /// </summary>
        private ulong GetPrivateKeyHandle(int index)
        {
            if (index >= certificates.W()) throw new EngineException(202, "CurrentKey is out of the Certificate's boundary");
            NativeCertificate certificate = (NativeCertificate)certificates.P(index);
            ulong handle = (ulong)ThreadHelper.f(certificate.GetStoreProperties(), "PKCS11_PRIVATE_KEY_HANDLE");
            if (handle == 0ul) throw new EngineException(202, "No private key is available for the current key");
            return handle;
        }
    }
}
