/*
 * Parses incoming handshake messages with hand-written async state machines nested in
 * ServerHandshake: Certificate, CertificateVerify, ServerKeyExchange (handed on to DH, ECDH or RSA
 * readers), CertificateRequest in two layouts, and the ECDH and DH parameter blocks. Each MoveNext
 * here reads fields from a PacketBuffer in wire order, first awaiting Owner.WaitForMessage when
 * Owner.HandshakeState is not the value it expects. It writes its results into
 * Owner.SecurityParameters, Owner.SessionKey and Owner.HandshakeState. To suspend, it stores a
 * state number and the TaskAwaiter, calls Builder.AwaitUnsafeOnCompleted and returns; on re-entry
 * it branches on State to continue after that await. On success or exception State becomes -2, the
 * builder's task is completed or faulted, and large buffers are released.
 */
using System;
using System.Runtime.CompilerServices;

namespace SftpClient
{
  internal sealed partial class ServerHandshake : IAsyncStreamOps
  {
    private sealed partial class NoOpStateMachine : IAsyncStateMachine
    {
      /// <summary>
      /// Left empty because these machines are classes: the builder keeps a reference to this same
      /// instance, so no boxed copy has to be handed back.
      /// </summary>
      void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
      {
      }
    }

    /// <summary>
    /// Reads a Certificate message: an optional context (IsDtls only), a 24-bit list length, then
    /// entries each with a 24-bit length and, under IsDtls, a per-entry extension block. The first
    /// entry becomes SecurityParameters.dme, the whole list goes to chain validation, and for two
    /// key exchange types a key group is built from the leaf.
    /// </summary>
    private sealed class CertificateStateMachine : IAsyncStateMachine
    {
      /// <summary>
      /// -1 while running, -2 when finished; 0 or 1 while waiting for the message, 2 while waiting
      /// on the extension-length alert inside the loop, 3 while waiting on chain validation.
      /// </summary>
      public int State;

      public AsyncTaskMethodBuilder Builder;

      public PacketBuffer Reader;

      public int Length;

      public ServerHandshake Owner;

      /// <summary>
      /// Counts bytes before the list. For example, under IsDtls with a zero-length context it is 1
      /// + 0 + 3 = 4.
      /// </summary>
      private int Consumed;

      private ItemList CertificateList;

      private int TotalLength;

      /// <summary>
      /// Bytes of the list consumed so far, including each 3-byte entry length and, under IsDtls,
      /// the 2-byte extension length plus the bytes the extension parser reported.
      /// </summary>
      private int Offset;

      private int ContextLength;

      private byte[] RequestContext;

      private int CertificateLength;

      private byte[] CertificateBytes;

      private int ExtensionsLength;

      private ItemList Schemes;

      private ItemList SchemeNames;

      private int ParsedLength;

      private KeyExchangeGroup Group;

      private EcdhKeyExchange EcdhGroup;

      private EdDsaKey PublicKey;

      private TaskAwaiter Awaiter;

      private TaskAwaiter<bool> ValidationAwaiter;

      void IAsyncStateMachine.MoveNext()
      {
        int r = State;

        try
        {
          TaskAwaiter awaiter;

          CertificateStateMachine stateMachine;

          // States 2 and 3 skip the preamble entirely; they resume inside the loop or after
          // validation.
          if (r != 2 && r != 3)
          {
            // 0 and 1 resume the same way; they differ only in which mode suspended.
            if (r == 0 || r == 1)
            {
              awaiter = Awaiter;

              Awaiter = default(TaskAwaiter);

              State = r = -1;

              awaiter.GetResult();
            }
            else
            {
              Owner.LogMessage("Certificate message received");

              bool mustWait;

              if (Owner.IsDtls)
              {
                // The message is parsed at once only in the expected state: 3 or 31 under IsDtls,
                // otherwise 1 when IsServer is true and 3 when it is false. Any other state waits
                // first.
                mustWait = Owner.HandshakeState != 3 && Owner.HandshakeState != 31;
              }
              else
              {
                mustWait = Owner.IsServer ? Owner.HandshakeState != 1 : Owner.HandshakeState != 3;
              }

              if (mustWait)
              {
                awaiter = Owner.WaitForMessage("Certificate").GetAwaiter();

                if (!awaiter.IsCompleted)
                {
                  State = r = Owner.IsDtls ? 0 : 1;

                  Awaiter = awaiter;

                  stateMachine = this;

                  Builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);

                  return;
                }

                awaiter.GetResult();
              }
            }

            // Reached both on the direct path and after a wait, so the count always starts fresh.
            Consumed = 0;

            if (Owner.IsDtls)
            {
              ContextLength = Reader.ReadByte();

              Consumed++;

              // The context bytes are read only to move the reader past them; the field is cleared
              // at once, so nothing later sees them.
              RequestContext = Reader.ReadBytes(ContextLength);

              Consumed += ContextLength;

              RequestContext = null;
            }

            CertificateList = new ItemList();

            // Total bytes of all entries; the loop runs until Offset reaches this value.
            TotalLength = Reader.ReadInt24();

            Consumed += 3;

            Offset = 0;
          }

          TaskAwaiter<bool> validation;

          if (r != 3)
          {
            bool resuming = r == 2;

            // The resuming flag forces one more pass after an awaited alert, even when Offset has
            // already reached TotalLength. That lets the post-alert cleanup and the
            // HasRemainingCertificates check run.
            while (resuming || Offset < TotalLength)
            {
              if (resuming)
              {
                resuming = false;

                awaiter = Awaiter;

                Awaiter = default(TaskAwaiter);

                State = r = -1;

                // Rethrows if the alert task faulted, which ends the whole machine through the
                // catch.
                awaiter.GetResult();

                Schemes = null;

                SchemeNames = null;
              }
              else
              {
                CertificateLength = Reader.ReadInt24();

                Offset += 3;

                // A zero-length entry adds only its 3 length bytes to Offset. It jumps to the next
                // pass without reading data or calling HasRemainingCertificates.
                if (CertificateLength <= 0)
                {
                  continue;
                }

                CertificateBytes = Reader.ReadBytes(CertificateLength);

                CertificateList.Add(CertificateBytes);

                // Example: a 500-byte entry moves Offset by 3 then 500. Under IsDtls, a 2-byte
                // extension length and 4 parsed bytes move it on by another 6.
                Offset += CertificateLength;

                if (Owner.IsDtls)
                {
                  ExtensionsLength = Reader.ReadInt16();

                  Offset += 2;

                  if (ExtensionsLength > 0)
                  {
                    Schemes = new ItemList();

                    SchemeNames = new ItemList();

                    // Fills Schemes and SchemeNames from the entry's extension block and returns
                    // how many bytes it consumed. The lists are dropped right after, so only the
                    // length comparison uses the result.
                    ParsedLength = ServerHandshake.ReadSignatureSchemeLists(Reader, 2, 2, 2, Schemes, SchemeNames);

                    Offset += ParsedLength;

                    // A declared length that differs from the parsed one raises alert 50 through
                    // FailWithAlert. Parsing goes on only if that task completes without faulting.
                    if (ExtensionsLength != ParsedLength)
                    {
                      awaiter = Owner.FailWithAlert(50, "Invalid contentLen").GetAwaiter();

                      if (!awaiter.IsCompleted)
                      {
                        State = r = 2;

                        Awaiter = awaiter;

                        stateMachine = this;

                        Builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);

                        return;
                      }

                      awaiter.GetResult();
                    }

                    Schemes = null;

                    SchemeNames = null;
                  }
                }
              }

              // Owner.HasRemainingCertificates can end the loop before Offset reaches TotalLength.
              if (!Owner.HasRemainingCertificates())
              {
                break;
              }

              CertificateBytes = null;
            }

            // Only the first entry becomes the leaf context. An empty list leaves dme holding
            // whatever it had before.
            if (CertificateList.Count > 0)
            {
              Owner.SecurityParameters.dme = new CertificateContext((byte[])CertificateList[0]);
            }

            if (Owner.SecurityParameters.dme == null)
            {
              // An empty certificate list is an error only on this branch. Other cases go on to
              // chain validation with a null leaf. IsServer is true on the client (the peer is the
              // server), so this is the server side.
              if (!Owner.IsServer && Owner.RequireClientCertificate)
              {
                throw new SshException(276, "Client did not send any certificates and SSLAuthenticateClients is true");
              }
            }

            // Runs with the full list even when dme is null. The bool result is not inspected
            // below, so only an exception from this task stops the handshake.
            validation = Owner.ValidateCertificateChain(Owner.SecurityParameters.dme, CertificateList).GetAwaiter();

            if (!validation.IsCompleted)
            {
              State = r = 3;

              ValidationAwaiter = validation;

              stateMachine = this;

              Builder.AwaitUnsafeOnCompleted(ref validation, ref stateMachine);

              return;
            }
          }
          else
          {
            validation = ValidationAwaiter;

            ValidationAwaiter = default(TaskAwaiter<bool>);

            State = r = -1;
          }

          validation.GetResult();

          // For the two values 13 and 14 from dmi.j.b(), a group from KeyExchangeGroup.P() is
          // passed the key taken from dme and stored in SecurityParameters.A. ServerKeyExchange
          // with these values parses no parameters of its own.
          if (Owner.SecurityParameters.dmi.j.b() == 13 || Owner.SecurityParameters.dmi.j.b() == 14)
          {
            Group = KeyExchangeGroup.P();

            EcdhGroup = (EcdhKeyExchange)(object)Group;

            PublicKey = (EdDsaKey)ChainVerifier.C(Owner.SecurityParameters.dme);

            EcdhGroup.J(PublicKey);

            Owner.SecurityParameters.A = Group;

            Group = null;

            EcdhGroup = null;

            PublicKey = null;
          }

          // State 4 is what CertificateVerifyStateMachine expects before it parses. It is set here
          // unless IsServer is true outside IsDtls mode.
          if (!Owner.IsServer || Owner.IsDtls)
          {
            Owner.HandshakeState = 4;
          }

          // SessionKey comes from the leaf here; CertificateVerifyStateMachine replaces it later
          // through DeriveSessionKeys.
          Owner.SessionKey = Owner.SecurityParameters.dme.Sc();
        }
        catch (Exception exception)
        {
          // -2 marks the machine finished so it is never resumed; the certificate list is released
          // on both exits.
          State = -2;

          CertificateList = null;

          Builder.SetException(exception);

          return;
        }

        State = -2;

        CertificateList = null;

        Builder.SetResult();
      }

      void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
      {
      }
    }

    /// <summary>
    /// Reads a CertificateVerify message: an optional 2-byte signature scheme and a 2-byte-length
    /// signature. It picks a hash name, builds the data to check from the handshake transcript,
    /// verifies it through SecurityParameters.L, then derives SessionKey and sets HandshakeState to
    /// 8.
    /// </summary>
    private sealed class CertificateVerifyStateMachine : IAsyncStateMachine
    {
      public int State;

      public AsyncTaskMethodBuilder Builder;

      public PacketBuffer Reader;

      public int Length;

      public ServerHandshake Owner;

      private string HashName;

      private byte[] Signature;

      private byte[] HandshakeMessages;

      private bool IsRsa;

      private byte[] ToVerify;

      private int SignatureScheme;

      private TaskAwaiter Awaiter;

      void IAsyncStateMachine.MoveNext()
      {
        // State 0 means resumed after WaitForMessage; any other value is a fresh start.
        int b = State;

        try
        {
          TaskAwaiter awaiter;

          if (b == 0)
          {
            awaiter = Awaiter;

            Awaiter = default(TaskAwaiter);

            State = b = -1;

            awaiter.GetResult();
          }
          else
          {
            Owner.LogMessage("CertificateVerify message received");

            // Waits unless HandshakeState is 4, which CertificateStateMachine sets after the
            // certificate is accepted.
            if (Owner.HandshakeState != 4)
            {
              awaiter = Owner.WaitForMessage("CertificateVerify").GetAwaiter();

              if (!awaiter.IsCompleted)
              {
                State = b = 0;

                Awaiter = awaiter;

                CertificateVerifyStateMachine stateMachine = this;

                Builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);

                return;
              }

              awaiter.GetResult();
            }
          }

          // An empty name means no hash has been chosen yet, which triggers the defaults further
          // down.
          HashName = "";

          // The scheme field is present only when V() or I() is true. Under I() the raw value is
          // stored in dmk and mapped to a hash later; otherwise it is mapped now.
          if (Owner.SecurityParameters.V() || Owner.SecurityParameters.I())
          {
            SignatureScheme = Reader.ReadInt16();

            if (Owner.SecurityParameters.I())
            {
              Owner.SecurityParameters.dmk = SignatureScheme;
            }
            else
            {
              HashName = ServerHandshake.SignatureSchemeToHashName(SignatureScheme);
            }

            if (Owner.LogEnabled)
            {
              Owner.LogInfo("CertificateVerify SignatureScheme:" + TlsUtilities.GetSignatureSchemeName(SignatureScheme));
            }
          }

          // A 2-byte length followed by that many signature bytes.
          Signature = Reader.ReadBytes(Reader.ReadInt16());

          Owner.DebugDump("signature", Signature);

          // The no-argument DebugDump overload supplies the transcript bytes that the signature
          // covers.
          HandshakeMessages = Owner.DebugDump();

          Owner.DebugDump("data for h2 : hsMessages", HandshakeMessages);

          IsRsa = Owner.SecurityParameters.dme.SG() == 1;

          // Defaults apply when no scheme was read, or when SignatureSchemeToHashName gave an
          // empty name. RSA (SG() of 1) uses MD5SHA1, SHA256 when j is 1, or SHA384 when j is 2;
          // anything else uses SHA1.
          if (HashName.Length == 0)
          {
            HashName = IsRsa ? "MD5SHA1" : "SHA1";

            if (IsRsa && Owner.SecurityParameters.j == 1)
            {
              HashName = "SHA256";
            }

            if (IsRsa && Owner.SecurityParameters.j == 2)
            {
              HashName = "SHA384";
            }
          }

          ToVerify = null;

          // Under W() the data comes from SignData with a null first argument and
          // SecurityParameters.O. This path skips the toVerify dump.
          if (Owner.SecurityParameters.W())
          {
            ToVerify = Owner.SignData((byte[])null, Owner.SecurityParameters.O, HandshakeMessages);
          }
          else
          {
            if (Owner.SecurityParameters.I())
            {
              // Under I() the hash name is replaced by the one for the stored dmk, whatever was
              // chosen above.
              HashName = TlsUtilities.GetHashAlgorithmName(Owner.SecurityParameters.dmk);

              ToVerify = Owner.SecurityParameters.U(HandshakeMessages, false);
            }
            else
            {
              ToVerify = CryptoHelper.f(HashName).ComputeHash(HandshakeMessages);
            }

            Owner.DebugDump("toVerify", ToVerify);
          }

          // A false result logs and throws SshException 276, leaving HandshakeState unchanged.
          if (!Owner.SecurityParameters.L(ToVerify, Signature, HashName))
          {
            Owner.LogMessage("Could not validate client certificate verify message");

            throw new SshException(276, "Could not verify certificate verify signature");
          }

          // false is the IsPss flag; this path never selects PSS.
          Owner.SessionKey = Owner.DeriveSessionKeys(Owner.SecurityParameters.dme, HashName, false);

          Owner.HandshakeState = 8;
        }
        catch (Exception exception)
        {
          State = -2;

          HashName = null;

          Signature = null;

          HandshakeMessages = null;

          ToVerify = null;

          Builder.SetException(exception);

          return;
        }

        State = -2;

        HashName = null;

        Signature = null;

        HandshakeMessages = null;

        ToVerify = null;

        Builder.SetResult();
      }

      void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
      {
      }
    }

    /// <summary>
    /// Waits for ServerKeyExchange unless HandshakeState is 1. It then hands the buffer to the DH,
    /// ECDH or RSA reader chosen by the key exchange type, or only waits again for two types.
    /// </summary>
    private sealed class ServerKeyExchangeStateMachine : IAsyncStateMachine
    {
      public int State;

      public AsyncTaskMethodBuilder Builder;

      public PacketBuffer Reader;

      public int Length;

      public ServerHandshake Owner;

      private int KeyExchangeType;

      private TaskAwaiter Awaiter;

      void IAsyncStateMachine.MoveNext()
      {
        int b = State;

        try
        {
          TaskAwaiter awaiter;

          ServerKeyExchangeStateMachine stateMachine;

          // States 1 to 4 record which reader was awaited. All resume identically: they check the
          // task's outcome and finish.
          if (b >= 1 && b <= 4)
          {
            awaiter = Awaiter;

            Awaiter = default(TaskAwaiter);

            State = b = -1;

            awaiter.GetResult();
          }
          else
          {
            if (b == 0)
            {
              awaiter = Awaiter;

              Awaiter = default(TaskAwaiter);

              State = b = -1;

              awaiter.GetResult();
            }
            else
            {
              Owner.LogMessage("ServerKeyExchange message received");

              if (Owner.HandshakeState != 1)
              {
                awaiter = Owner.WaitForMessage("ServerKeyExchange").GetAwaiter();

                if (!awaiter.IsCompleted)
                {
                  State = b = 0;

                  Awaiter = awaiter;

                  stateMachine = this;

                  Builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);

                  return;
                }

                awaiter.GetResult();
              }
            }

            KeyExchangeType = Owner.SecurityParameters.dmi.j.b();

            int nextState;

            // Example: type 12 goes to ReadEcdhKeyExchange and, if that task is still pending,
            // suspends in state 2. Types 1 and 2 use DH, 11, 12 and 15 use ECDH, and any value not
            // listed uses RSA.
            switch (KeyExchangeType)
            {
              case 1:
              case 2:
              {
                awaiter = Owner.ReadDhKeyExchange(Reader, Length).GetAwaiter();

                nextState = 1;

                break;
              }
              case 11:
              case 12:
              case 15:
              {
                awaiter = Owner.ReadEcdhKeyExchange(Reader, Length).GetAwaiter();

                nextState = 2;

                break;
              }
              case 13:
              case 14:
              {
                // No parameters are read for 13 and 14; the group was already set from the
                // certificate, so this only awaits WaitForMessage.
                awaiter = Owner.WaitForMessage("ServerKeyExchange").GetAwaiter();

                nextState = 3;

                break;
              }
              default:
              {
                awaiter = Owner.ReadRsaKeyExchange(Reader, Length).GetAwaiter();

                nextState = 4;

                break;
              }
            }

            if (!awaiter.IsCompleted)
            {
              State = b = nextState;

              Awaiter = awaiter;

              stateMachine = this;

              Builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);

              return;
            }

            awaiter.GetResult();
          }
        }
        catch (Exception exception)
        {
          State = -2;

          Builder.SetException(exception);

          return;
        }

        State = -2;

        Builder.SetResult();
      }

      void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
      {
      }
    }

    /// <summary>
    /// Reads the CertificateRequest layout that has a request context and extensions. The context
    /// is kept in SecurityParameters.n. Extensions 13 and 50 choose a signature scheme into
    /// SecurityParameters.G, and other extensions are skipped. Only a full pass sets HandshakeState
    /// 3 and R.
    /// </summary>
    private sealed class CertificateRequestStateMachine : IAsyncStateMachine
    {
      public int State;

      public AsyncTaskMethodBuilder Builder;

      public PacketBuffer Reader;

      /// <summary>
      /// Counts down the message bytes left. Example: 40, with a 0-byte context, becomes 40 - 1 - 0
      /// - 2 = 37 before the extensions. One 33-byte extension then takes 2 + 2 + 33 and ends the
      /// loop at 0.
      /// </summary>
      public int Remaining;

      public ServerHandshake Owner;

      private byte ContextLength;

      private PacketBuffer Extensions;

      private int ExtensionsLength;

      /// <summary>
      /// Set once extension 50 has chosen a scheme, so that a later extension 13 no longer
      /// overwrites G.
      /// </summary>
      private bool CertAlgorithmsSelected;

      private int ExtensionType;

      private int ExtensionLength;

      private int ExtensionKind;

      private ItemList PeerSchemes;

      private ItemList OurSchemes;

      private int SelectedScheme;

      private int PeerIndex;

      private int PeerScheme;

      private int OurIndex;

      private TaskAwaiter Awaiter;

      void IAsyncStateMachine.MoveNext()
      {
        int b = State;

        try
        {
          TaskAwaiter awaiter;

          CertificateRequestStateMachine stateMachine;

          // Set when an alert path has been taken; it skips the remaining parsing and the final
          // state update.
          bool stopped = false;

          // States 3 and 4 re-enter the extension loop at the scheme step for the extension being
          // handled when the machine suspended.
          bool resuming = b == 3 || b == 4;

          // States 1 and 2 resume after a length alert; processing ends there.
          if (b == 1 || b == 2)
          {
            awaiter = Awaiter;

            Awaiter = default(TaskAwaiter);

            State = b = -1;

            awaiter.GetResult();

            stopped = true;
          }
          else if (!resuming)
          {
            if (b == 0)
            {
              awaiter = Awaiter;

              Awaiter = default(TaskAwaiter);

              State = b = -1;

              awaiter.GetResult();
            }
            else
            {
              Owner.LogMessage("CertificateRequest message received");

              if (Owner.HandshakeState != 31)
              {
                awaiter = Owner.WaitForMessage("CertificateRequest").GetAwaiter();

                if (!awaiter.IsCompleted)
                {
                  State = b = 0;

                  Awaiter = awaiter;

                  stateMachine = this;

                  Builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);

                  return;
                }

                awaiter.GetResult();
              }
            }

            ContextLength = Reader.ReadByte();

            Remaining--;

            Owner.SecurityParameters.n = Reader.ReadBytes(ContextLength);

            Remaining -= ContextLength;

            Extensions = new PacketBuffer();

            ExtensionsLength = Reader.ReadInt16();

            Remaining -= 2;

            Extensions.SetData(Reader.ReadBytes(ExtensionsLength));

            // Checked after the extension bytes were already copied into Extensions. If the
            // declared length exceeds what Remaining says is left, alert 40 is raised and parsing
            // stops.
            if (Remaining < ExtensionsLength)
            {
              awaiter = Owner.FailWithAlert(40, "Failed to parse the extensions of CertificateRequest.").GetAwaiter();

              if (!awaiter.IsCompleted)
              {
                State = b = 1;

                Awaiter = awaiter;

                stateMachine = this;

                Builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);

                return;
              }

              awaiter.GetResult();

              stopped = true;
            }
            else
            {
              CertAlgorithmsSelected = false;
            }
          }

          if (!stopped)
          {
            // The loop is bounded by Remaining, not by what is left in Extensions.
            while (resuming || Remaining > 0)
            {
              if (resuming)
              {
                resuming = false;
              }
              else
              {
                ExtensionType = Extensions.ReadInt16();

                Remaining -= 2;

                ExtensionLength = Extensions.ReadInt16();

                Remaining = Remaining - 2 - ExtensionLength;

                // A length beyond the bytes left in Extensions raises alert 40 and leaves the loop
                // with stopped set.
                if (ExtensionLength > Extensions.GetRemaining())
                {
                  awaiter = Owner.FailWithAlert(40, "Invalid extension: bad length.").GetAwaiter();

                  if (!awaiter.IsCompleted)
                  {
                    State = b = 2;

                    Awaiter = awaiter;

                    stateMachine = this;

                    Builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);

                    return;
                  }

                  awaiter.GetResult();

                  stopped = true;

                  break;
                }

                // Kept in a field so the scheme branch is found again after resuming in state 3 or
                // 4.
                ExtensionKind = ExtensionType;
              }

              if (ExtensionKind == 13 || ExtensionKind == 50)
              {
                // State 4 resumes after the no-match alert and goes straight to recording. State 3
                // resumes after the empty-list alert and continues to matching.
                if (b != 4)
                {
                  if (b == 3)
                  {
                    awaiter = Awaiter;

                    Awaiter = default(TaskAwaiter);

                    State = b = -1;

                    awaiter.GetResult();
                  }
                  else
                  {
                    PeerSchemes = new ItemList();

                    ServerHandshake.ReadSignatureSchemes(Extensions, 2, 2, PeerSchemes);

                    // The ItemList returned here is the local candidate list. When it is empty,
                    // alert 40 names the configured ClientSignatureSchemeNames.
                    OurSchemes = ServerHandshake.HasRemainingCertificates(Owner.ClientSignatureSchemes, Owner.ClientSignatureSchemeNames);

                    if (OurSchemes.Count == 0)
                    {
                      awaiter = Owner.FailWithAlert(40, "Invalid signature schemes: " + Owner.ClientSignatureSchemeNames).GetAwaiter();

                      if (!awaiter.IsCompleted)
                      {
                        State = b = 3;

                        Awaiter = awaiter;

                        stateMachine = this;

                        Builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);

                        return;
                      }

                      awaiter.GetResult();
                    }
                  }

                  // Picks the first peer scheme that also appears locally, in the peer's order.
                  // Example: peer [2052, 1027, 2055] and local [2055, 1027] select 1027. Zero
                  // means no match, so a scheme value of 0 can never be chosen.
                  SelectedScheme = 0;

                  PeerIndex = 0;

                  while (PeerIndex < PeerSchemes.Count)
                  {
                    PeerScheme = (int)PeerSchemes[PeerIndex];

                    OurIndex = 0;

                    while (OurIndex < OurSchemes.Count)
                    {
                      if (PeerScheme == (int)OurSchemes[OurIndex])
                      {
                        SelectedScheme = PeerScheme;

                        break;
                      }

                      OurIndex++;
                    }

                    if (SelectedScheme > 0)
                    {
                      break;
                    }

                    PeerIndex++;
                  }

                  // With no common scheme, alert 109 is raised. G is still written below with 0 if
                  // the alert task completes without faulting.
                  if (SelectedScheme == 0)
                  {
                    awaiter = Owner.FailWithAlert(109, "No matching signature scheme.").GetAwaiter();

                    if (!awaiter.IsCompleted)
                    {
                      State = b = 4;

                      Awaiter = awaiter;

                      stateMachine = this;

                      Builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);

                      return;
                    }

                    awaiter.GetResult();
                  }
                }
                else
                {
                  awaiter = Awaiter;

                  Awaiter = default(TaskAwaiter);

                  State = b = -1;

                  awaiter.GetResult();
                }

                // Extension 50 always sets G and marks the selection. Extension 13 sets G only
                // when 50 has not appeared, so 50 wins in either order.
                if (ExtensionType == 50)
                {
                  if (Owner.LogEnabled)
                  {
                    Owner.LogInfo("Selected Tls13_OurSignatureScheme(EXT_SIG_ALG_CERT):" + TlsUtilities.GetSignatureSchemeName(SelectedScheme));
                  }

                  CertAlgorithmsSelected = true;

                  Owner.SecurityParameters.G = SelectedScheme;
                }
                else if (!CertAlgorithmsSelected)
                {
                  if (Owner.LogEnabled)
                  {
                    Owner.LogInfo("Selected Tls13_OurSignatureScheme(EXT_SIG_ALG):" + TlsUtilities.GetSignatureSchemeName(SelectedScheme));
                  }

                  Owner.SecurityParameters.G = SelectedScheme;
                }
              }
              else
              {
                // Unknown extensions are stepped over by their length; Remaining was already
                // reduced for them.
                Extensions.Skip(ExtensionLength);

                Owner.LogMessage($"Unknown extention \"{ExtensionType}\" in the CertificateRequest, ignore it.");
              }
            }

            // Reached without an alert only; an alert path leaves both values untouched.
            if (!stopped)
            {
              Owner.HandshakeState = 3;

              Owner.SecurityParameters.R = true;
            }
          }
        }
        catch (Exception exception)
        {
          State = -2;

          Extensions = null;

          Builder.SetException(exception);

          return;
        }

        State = -2;

        Extensions = null;

        Builder.SetResult();
      }

      void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
      {
      }
    }

    /// <summary>
    /// Reads the CertificateRequest layout without a context: a count byte, that many type bytes,
    /// then a 2-byte length of authority names. The names are read past and not kept. Only
    /// SecurityParameters.R outlives the machine.
    /// </summary>
    private sealed class CertificateRequestTypesStateMachine : IAsyncStateMachine
    {
      public int State;

      public AsyncTaskMethodBuilder Builder;

      public PacketBuffer Reader;

      public int Length;

      public ServerHandshake Owner;

      private int TypeCount;

      private int[] CertificateTypes;

      private int AuthoritiesLength;

      private int Index;

      private TaskAwaiter Awaiter;

      void IAsyncStateMachine.MoveNext()
      {
        int b = State;

        try
        {
          TaskAwaiter awaiter;

          if (b == 0)
          {
            awaiter = Awaiter;

            Awaiter = default(TaskAwaiter);

            State = b = -1;

            awaiter.GetResult();
          }
          else
          {
            Owner.LogMessage("CertificateRequest message received");

            // Waits unless HandshakeState is 1, matching the check in
            // ServerKeyExchangeStateMachine.
            if (Owner.HandshakeState != 1)
            {
              awaiter = Owner.WaitForMessage("CertificateRequest").GetAwaiter();

              if (!awaiter.IsCompleted)
              {
                State = b = 0;

                Awaiter = awaiter;

                CertificateRequestTypesStateMachine stateMachine = this;

                Builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);

                return;
              }

              awaiter.GetResult();
            }
          }

          // A single count byte. For example, 2 makes the loop read two type bytes before the
          // authorities length.
          TypeCount = Reader.ReadByte() & 65535;

          CertificateTypes = new int[TypeCount];

          Index = 0;

          while (Index < TypeCount)
          {
            CertificateTypes[Index] = Reader.ReadByte();

            Index++;
          }

          AuthoritiesLength = Reader.ReadInt16();

          Reader.ReadBytes(AuthoritiesLength);

          Owner.SecurityParameters.R = true;
        }
        catch (Exception exception)
        {
          State = -2;

          // The type array is only held during parsing and is dropped on both exits.
          CertificateTypes = null;

          Builder.SetException(exception);

          return;
        }

        State = -2;

        CertificateTypes = null;

        Builder.SetResult();
      }

      void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
      {
      }
    }

    /// <summary>
    /// Reads ECDH parameters. The curve type must be 3, followed by a 2-byte named group and a
    /// point with a 1-byte length. The parameter bytes are copied as the signed span. Unless
    /// dmi.j.hN() is true, a hash choice is read and the signature is verified before SessionKey is
    /// derived. The group is stored in SecurityParameters.A.
    /// </summary>
    private sealed class EcdhKeyExchangeStateMachine : IAsyncStateMachine
    {
      public int State;

      public AsyncTaskMethodBuilder Builder;

      public PacketBuffer Reader;

      public int Length;

      public ServerHandshake Owner;

      private KeyExchangeGroup Group;

      private int StartPosition;

      private byte CurveType;

      private int EndPosition;

      private int SignedLength;

      private byte[] SignedParams;

      private int NamedGroup;

      private byte[] PublicPoint;

      private EcdhKeyExchange EcdhGroup;

      private bool IsPss;

      private string HashName;

      private int HashAlgorithm;

      private int SignatureScheme;

      private TaskAwaiter Awaiter;

      void IAsyncStateMachine.MoveNext()
      {
        int r = State;

        try
        {
          TaskAwaiter awaiter = default(TaskAwaiter);

          // State 0 means resumed after signature verification, so the awaited result still has to
          // be checked.
          bool verifying = r == 0;

          if (r != 0)
          {
            Group = KeyExchangeGroup.P();

            StartPosition = Reader.GetPosition();

            CurveType = Reader.ReadByte();

            // Any other curve type throws before anything is stored.
            if (CurveType == 3)
            {
              NamedGroup = Reader.ReadInt16() & 65535;

              Owner.LogMessage("Selected Group: " + TlsUtilities.GetNamedGroupName(NamedGroup));

              // The length byte is masked to 0–255, so the point is at most 255 bytes.
              PublicPoint = Reader.ReadBytes(Reader.ReadByte() & 255);

              EcdhGroup = (EcdhKeyExchange)(object)Group;

              EcdhGroup.x(NamedGroup, false);

              EcdhGroup.px(PublicPoint);

              PublicPoint = null;

              EcdhGroup = null;
            }
            else
            {
              throw new SshException("Unsupported curve type: " + CurveType);
            }

            EndPosition = Reader.GetPosition();

            // Example: start 100, then 1 type byte, 2 group bytes, 1 length byte and a 65-byte
            // point give end 169, so SignedParams holds 69 bytes.
            SignedLength = EndPosition - StartPosition;

            SignedParams = Reader.GetSegment(StartPosition, SignedLength);

            // When hN() is true, the signature and key derivation are skipped; only the group is
            // stored.
            if (!Owner.SecurityParameters.dmi.j.hN())
            {
              verifying = true;

              IsPss = false;

              HashName = Owner.SecurityParameters.dmi.j.hs() ? "MD5SHA1" : "SHA1";

              // Under V(), a hash byte and a signature byte follow. Hash values 1 to 6 map
              // directly; otherwise the combined value is checked. Example: bytes 8 and 4 give (8
              // << 8) | 4 = 2052, which selects SHA256 with PSS.
              if (Owner.SecurityParameters.V())
              {
                HashAlgorithm = Reader.ReadByte();

                SignatureScheme = (HashAlgorithm << 8) | Reader.ReadByte();

                if (HashAlgorithm == 1)
                {
                  HashName = "MD5";
                }
                else if (HashAlgorithm == 2)
                {
                  HashName = "SHA1";
                }
                else if (HashAlgorithm == 3)
                {
                  HashName = "SHA224";
                }
                else if (HashAlgorithm == 4)
                {
                  HashName = "SHA256";
                }
                else if (HashAlgorithm == 5)
                {
                  HashName = "SHA384";
                }
                else if (HashAlgorithm == 6)
                {
                  HashName = "SHA512";
                }
                else if (SignatureScheme == 2052 || SignatureScheme == 2057)
                {
                  HashName = "SHA256";

                  IsPss = true;
                }
                else if (SignatureScheme == 2053 || SignatureScheme == 2058)
                {
                  HashName = "SHA384";

                  IsPss = true;
                }
                else if (SignatureScheme == 2054 || SignatureScheme == 2059)
                {
                  HashName = "SHA512";

                  IsPss = true;
                }
                else
                {
                  // An unknown value is only logged; the default hash name chosen above stays.
                  Owner.LogMessage("onServerECDHKeyExchange: Unknown hash algorithm value 0x" + StringUtil.yu(SignatureScheme));
                }
              }

              // Receives the Reader positioned just after the parameters and hash bytes, together
              // with the signed span and the chosen hash.
              awaiter = Owner.VerifyKeyExchangeSignature(SignedParams, Reader, HashName, IsPss).GetAwaiter();

              if (!awaiter.IsCompleted)
              {
                State = r = 0;

                Awaiter = awaiter;

                EcdhKeyExchangeStateMachine stateMachine = this;

                Builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);

                return;
              }
            }
          }
          else
          {
            awaiter = Awaiter;

            Awaiter = default(TaskAwaiter);

            State = r = -1;
          }

          if (verifying)
          {
            // A verification failure surfaces here as an exception and ends the machine through
            // the catch.
            awaiter.GetResult();

            Owner.SessionKey = Owner.DeriveSessionKeys(Owner.SecurityParameters.dme, HashName, IsPss);

            HashName = null;
          }

          // Stored whether or not verification ran.
          Owner.SecurityParameters.A = Group;
        }
        catch (Exception exception)
        {
          State = -2;

          Group = null;

          SignedParams = null;

          Builder.SetException(exception);

          return;
        }

        State = -2;

        Group = null;

        SignedParams = null;

        Builder.SetResult();
      }

      void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
      {
      }
    }

    /// <summary>
    /// Reads DH parameters as three fields, each with a 2-byte length, into a group from
    /// KeyExchangeGroup.I(). It rejects a group that is too small unless Owner.h is set. It then
    /// verifies the signature over those bytes, derives SessionKey, and stores the group. State 0
    /// is the wait on the alert; state 1 is the wait on verification.
    /// </summary>
    private sealed class DhKeyExchangeStateMachine : IAsyncStateMachine
    {
      public int State;

      public AsyncTaskMethodBuilder Builder;

      public PacketBuffer Reader;

      public int Length;

      public ServerHandshake Owner;

      private KeyExchangeGroup Group;

      private int StartPosition;

      private int EndPosition;

      private int SignedLength;

      private byte[] SignedParams;

      private bool IsPss;

      private string HashName;

      private int SignatureScheme;

      private TaskAwaiter Awaiter;

      void IAsyncStateMachine.MoveNext()
      {
        int b = State;

        try
        {
          TaskAwaiter awaiter = default(TaskAwaiter);

          DhKeyExchangeStateMachine stateMachine;

          // State 1 means resumed after verification; its awaited result is checked further down.
          bool verifying = b == 1;

          if (b != 1)
          {
            if (b != 0)
            {
              Group = KeyExchangeGroup.I();

              StartPosition = Reader.GetPosition();

              Group.L(Reader.ReadBytes(Reader.ReadInt16()));

              Group.W(Reader.ReadBytes(Reader.ReadInt16()));

              Group.px(Reader.ReadBytes(Reader.ReadInt16()));
            }

            // Example: a 96-byte array from Group.o() is 768 bits, below 1024, so it is rejected;
            // 128 bytes passes. Resuming in state 0 always ends in the throw below.
            if (b == 0 || (!Owner.h && Group.o().Length * 8 < 1024))
            {
              if (b == 0)
              {
                awaiter = Awaiter;

                Awaiter = default(TaskAwaiter);

                State = b = -1;
              }
              else
              {
                // The alert is sent before the exception so the peer is told why the handshake
                // ends.
                awaiter = Owner.RaiseAlert(2, 47).GetAwaiter();

                if (!awaiter.IsCompleted)
                {
                  State = b = 0;

                  Awaiter = awaiter;

                  stateMachine = this;

                  Builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);

                  return;
                }
              }

              awaiter.GetResult();

              throw new SshException(286, "Received a weak ephemeral Diffie-Hellman key (less than 1024 bits) in Server Key Exchange handshake message.");
            }

            EndPosition = Reader.GetPosition();

            SignedLength = EndPosition - StartPosition;

            // The span covers exactly the three length-prefixed fields just read.
            SignedParams = Reader.GetSegment(StartPosition, SignedLength);

            if (!Owner.SecurityParameters.dmi.j.hN())
            {
              verifying = true;

              IsPss = false;

              HashName = Owner.SecurityParameters.dmi.j.hs() ? "MD5SHA1" : "SHA1";

              if (Owner.SecurityParameters.V())
              {
                SignatureScheme = Reader.ReadInt16();

                // With V() and hs() true, the default becomes SHA256, or SHA384 when j is 2,
                // before the scheme value overrides it.
                if (Owner.SecurityParameters.dmi.j.hs())
                {
                  HashName = "SHA256";

                  if (Owner.SecurityParameters.j == 2)
                  {
                    HashName = "SHA384";
                  }
                }

                // Example: 1025 selects SHA256 without PSS, and 2053 selects SHA384 with PSS. An
                // unknown value is logged and keeps the default.
                if (SignatureScheme == 513)
                {
                  HashName = "SHA1";
                }
                else if (SignatureScheme == 1025)
                {
                  HashName = "SHA256";
                }
                else if (SignatureScheme == 1281)
                {
                  HashName = "SHA384";
                }
                else if (SignatureScheme == 1537)
                {
                  HashName = "SHA512";
                }
                else if (SignatureScheme == 2052 || SignatureScheme == 2057)
                {
                  HashName = "SHA256";

                  IsPss = true;
                }
                else if (SignatureScheme == 2053 || SignatureScheme == 2058)
                {
                  HashName = "SHA384";

                  IsPss = true;
                }
                else if (SignatureScheme == 2054 || SignatureScheme == 2059)
                {
                  HashName = "SHA512";

                  IsPss = true;
                }
                else
                {
                  Owner.LogMessage("onServerDHKeyExchange: Unknown hash algorithm value 0x" + StringUtil.yu(SignatureScheme));
                }
              }

              // The Reader is passed positioned after the scheme bytes, together with the signed
              // span.
              awaiter = Owner.VerifyKeyExchangeSignature(SignedParams, Reader, HashName, IsPss).GetAwaiter();

              if (!awaiter.IsCompleted)
              {
                State = b = 1;

                Awaiter = awaiter;

                stateMachine = this;

                Builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);

                return;
              }
            }
          }
          else
          {
            awaiter = Awaiter;

            Awaiter = default(TaskAwaiter);

            State = b = -1;
          }

          if (verifying)
          {
            awaiter.GetResult();

            Owner.SessionKey = Owner.DeriveSessionKeys(Owner.SecurityParameters.dme, HashName, IsPss);

            HashName = null;
          }

          // Stored whether or not verification ran; on the weak-key path the throw skips this.
          Owner.SecurityParameters.A = Group;
        }
        catch (Exception exception)
        {
          State = -2;

          Group = null;

          SignedParams = null;

          Builder.SetException(exception);

          return;
        }

        State = -2;

        Group = null;

        SignedParams = null;

        Builder.SetResult();
      }

      void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
      {
      }
    }

    private sealed partial class ProcessServerKeyExchange : IAsyncStateMachine
    {
      public int State;

      public AsyncTaskMethodBuilder Builder;

      public PacketBuffer Buffer;

      public int Length;

      public ServerHandshake Handshake;

      /// <summary>
      /// The platform struct for RSA key components such as Modulus and Exponent.
      /// </summary>
      private System.Security.Cryptography.RSAParameters rsaParameters;

      private int modulusStart;

      private int exponentEnd;

      private byte[] signedParams;

      private bool isSha2;

      private string hashName;

      private int signatureScheme;

      private TaskAwaiter awaiter;
    }
  }
}
