/*
 * Holds one SSH key of the kind chosen by KeyKind (1 RSA, 2 DSA, 3 ECDSA, 4 EdDSA, 0 none) in a
 * set of per-algorithm parameter fields, of which only the one matching KeyKind is read. Callers
 * fill a field and set KeyKind, then use HasKeyData to check for private material and the Export
 * methods to copy out public or private parts. The private RSA export and both DSA exports fill in
 * missing derived values first, and the DSA exports write those values back into DsaParams. Clone,
 * MatchesKey and GetKeySize branch on KeyKind the same way, and Properties carries named extras
 * such as a key name and a public key body.
 */
using System;
using System.Collections;
using System.Security.Cryptography;

namespace SftpClient {
    internal sealed class KeyStore {
        /// <summary>
        /// Values 1 to 4 match IsRsa, IsDsa, IsEcdsa and IsEdDsa; any other value, including the 0
        /// set by Reset, makes HasKeyData false, GetKeySize 0, and every Export method throw.
        /// </summary>
        public int KeyKind;
        public RSAParameters RsaParams = new RSAParameters();
        public DSAParameters DsaParams = new DSAParameters();
        /// <summary>
        /// EcParams and EdParams share the EdDsaKey type; EcParams is read only when KeyKind is 3
        /// and EdParams only when it is 4.
        /// </summary>
        public EdDsaKey EcParams = new EdDsaKey();
        public EdDsaKey EdParams = new EdDsaKey();
        /// <summary>
        /// Reset clears this table, and Clone does not copy it.
        /// </summary>
        public Hashtable Properties = new Hashtable();

        /// <summary>
        /// Reset re-creates the fields initialised above, so a new store starts with KeyKind 0 and
        /// empty Properties.
        /// </summary>
        public KeyStore() {
            Reset();
        }

        /// <summary>
        /// A null array and a zero-length array both count as missing. For RSA, Modulus plus either
        /// D or all of P, Q, DP and DQ is enough, so a store holding only Modulus and Exponent
        /// returns false.
        /// </summary>
        public bool HasKeyData() {
            switch (KeyKind) {
                case 1:
                    return RsaParams.Modulus != null && RsaParams.Modulus.Length != 0 && ( RsaParams.D != null && RsaParams.D.Length != 0 || ( RsaParams.P != null && RsaParams.P.Length != 0 && RsaParams.Q != null && RsaParams.Q.Length != 0 && RsaParams.DP != null && RsaParams.DP.Length != 0 && RsaParams.DQ != null && RsaParams.DQ.Length != 0 ) );
                case 2:
                    return DsaParams.P != null && DsaParams.P.Length != 0 && DsaParams.Q != null && DsaParams.Q.Length != 0 && DsaParams.G != null && DsaParams.G.Length != 0 && DsaParams.X != null && DsaParams.X.Length != 0;
                case 3:
                    return EcParams.e != null && EcParams.e.Length != 0;
                case 4:
                    return EdParams.q != null && EdParams.q.Length != 0;
                default:
                    return false;
            }
        }

        public bool IsRsa() {
            return KeyKind == 1;
        }

        public bool IsDsa() {
            return KeyKind == 2;
        }

        public bool IsEcdsa() {
            return KeyKind == 3;
        }

        public bool IsEdDsa() {
            return KeyKind == 4;
        }

        /// <summary>
        /// The returned struct shares the Exponent and Modulus arrays with this store and is built
        /// without checking that they are set.
        /// </summary>
        public RSAParameters ExportRsaPublic() {
            if ( KeyKind == 1 ) {
                return new RSAParameters() {
                    Exponent = RsaParams.Exponent,
                    Modulus = RsaParams.Modulus
                };
            } else throw new SshException( 288, "Cannot export RSA parameters from a non-RSA key store." );
        }

        /// <summary>
        /// The result is completed as a copy, so DP, DQ and InverseQ derived here are returned but
        /// never stored back into RsaParams.
        /// </summary>
        public RSAParameters ExportRsaPrivate() {
            if ( KeyKind == 1 ) {
                if ( HasKeyData() ) {
                    RSAParameters result = new RSAParameters();
                    result.Exponent = RsaParams.Exponent;
                    result.Modulus = RsaParams.Modulus;
                    result.P = RsaParams.P;
                    result.Q = RsaParams.Q;
                    result.DP = RsaParams.DP;
                    result.DQ = RsaParams.DQ;
                    result.InverseQ = RsaParams.InverseQ;
                    result.D = RsaParams.D;
                    result = CompleteRsaParameters( result );
                    return result;
                }
                throw new SshException( 288, "Cannot export RSA private parameters." );
            }
            throw new SshException( 288, "Cannot export RSA parameters from a non-RSA key store." );
        }

        public DSAParameters ExportDsaPublic() {
            if ( KeyKind == 2 ) {
                DSAParameters result = new DSAParameters();
                result.P = DsaParams.P;
                result.Q = DsaParams.Q;
                result.G = DsaParams.G;
                // A missing Y is derived from X and stored back into DsaParams, so later exports
                // reuse it; with neither Y nor X the export throws.
                if ( DsaParams.Y == null ) {
                    if ( DsaParams.X != null ) DsaParams = CompleteDsaParameters( DsaParams ); else throw new SshException( 280, "DSA key data contained no public or private values." );
                }
                result.Y = DsaParams.Y;
                return result;
            } else throw new SshException( 288, "Cannot export DSA parameters from a non-DSA key store." );
        }

        public DSAParameters ExportDsaPrivate() {
            if ( KeyKind == 2 ) {
                if ( HasKeyData() ) {
                    DSAParameters result = new DSAParameters();
                    // Completion runs before the copy and is saved into DsaParams, so both the
                    // result and the store end up holding Y.
                    DsaParams = CompleteDsaParameters( DsaParams );
                    result.P = DsaParams.P;
                    result.Q = DsaParams.Q;
                    result.G = DsaParams.G;
                    result.Y = DsaParams.Y;
                    result.X = DsaParams.X;
                    return result;
                }
                throw new SshException( 288, "Cannot export DSA private parameters." );
            }
            throw new SshException( 288, "Cannot export DSA parameters from a non-DSA key store." );
        }

        /// <summary>
        /// The public copy leaves out e, the field HasKeyData treats as the private part of kind 3.
        /// </summary>
        public EdDsaKey ExportEcdsaPublic() {
            if ( KeyKind == 3 ) {
                EdDsaKey result = new EdDsaKey();
                result.F = EcParams.F;
                result.axt = EcParams.axt;
                result.axs = EcParams.axs;
                result.T = EcParams.T;
                return result;
            } else throw new SshException( 288, "Cannot export ECDSA parameters from a non-ECDSA key store." );
        }

        public EdDsaKey ExportEcdsaPrivate() {
            if ( KeyKind == 3 ) {
                if ( HasKeyData() ) {
                    EdDsaKey result = new EdDsaKey();
                    result.F = EcParams.F;
                    result.axt = EcParams.axt;
                    result.axs = EcParams.axs;
                    result.T = EcParams.T;
                    result.e = EcParams.e;
                    return result;
                }
                throw new SshException( 288, "Cannot export ECDSA private parameters." );
            }
            throw new SshException( 288, "Cannot export ECDSA parameters from a non-ECDSA key store." );
        }

        public EdDsaKey ExportEdDsaPublic() {
            if ( KeyKind == 4 ) {
                // Both EdDSA exports are gated on EdParams methods rather than HasKeyData: the
                // public one needs X() to be true and the private one needs b(), and each throws
                // otherwise.
                if ( EdParams.X() ) {
                    EdDsaKey result = new EdDsaKey();
                    result.F = EdParams.F;
                    result.axt = EdParams.axt;
                    result.axu = EdParams.axu;
                    return result;
                }
                throw new SshException( 288, "Cannot export EdDSA public parameters." );
            }
            throw new SshException( 288, "Cannot export EdDSA parameters from a non-EdDSA key store." );
        }

        public EdDsaKey ExportEdDsaPrivate() {
            if ( KeyKind == 4 ) {
                if ( EdParams.b() ) {
                    EdDsaKey result = new EdDsaKey();
                    result.F = EdParams.F;
                    result.axt = EdParams.axt;
                    result.axu = EdParams.axu;
                    result.q = EdParams.q;
                    return result;
                }
                throw new SshException( 288, "Cannot export EdDSA private parameters." );
            }
            throw new SshException( 288, "Cannot export EdDSA parameters from a non-EdDSA key store." );
        }

        public int GetKeySize() {
            if ( IsRsa() ) {
                // Byte length is rounded to the nearest multiple of 8 bytes, with a remainder of 4
                // rounding up, then converted to bits. A 257-byte modulus gives (261 / 8) * 8 * 8
                // = 2048, while a 251-byte one gives 31 * 64 = 1984.
                return ( RsaParams.Modulus.Length + 4 ) / 8 * 8 * 8;
            } else if ( IsDsa() ) {
                return ( DsaParams.P.Length + 4 ) / 8 * 8 * 8;
            } else if ( IsEcdsa() ) {
                // ECDSA and EdDSA sizes come from V() on the stored key.
                return EcParams.V();
            } else if ( IsEdDsa() ) {
                return EdParams.V();
            } else return 0;
        }

        /// <summary>
        /// Only KeyKind and the public export are copied, so the clone's HasKeyData is false for
        /// every kind and its Properties are empty. The clone throws wherever the public export
        /// does, as for a DSA key with neither Y nor X.
        /// </summary>
        public KeyStore Clone() {
            KeyStore copy = new KeyStore();
            copy.KeyKind = KeyKind;
            if ( IsRsa() ) {
                copy.RsaParams = ExportRsaPublic();
            } else if ( IsDsa() ) {
                copy.DsaParams = ExportDsaPublic();
            } else if ( IsEcdsa() ) {
                copy.EcParams = ExportEcdsaPublic();
            } else if ( IsEdDsa() ) {
                copy.EdParams = this.ExportEdDsaPublic();
            }
            return copy;
        }

        /// <summary>
        /// Every stored field, private ones included, is compared, so a store holding RSA D does
        /// not match its own Clone. Different kinds, or kind 0 on either side, give false. ECDSA
        /// compares F, axs, T and e, and EdDSA compares F, axu and q.
        /// </summary>
        public bool MatchesKey( KeyStore other ) {
            if ( IsRsa() && other.IsRsa() ) {
                return BytesEqual( RsaParams.Exponent, other.RsaParams.Exponent ) && BytesEqual( RsaParams.Modulus, other.RsaParams.Modulus ) && BytesEqual( RsaParams.P, other.RsaParams.P ) && BytesEqual( RsaParams.Q, other.RsaParams.Q ) && BytesEqual( RsaParams.DP, other.RsaParams.DP ) && BytesEqual( RsaParams.DQ, other.RsaParams.DQ ) && BytesEqual( RsaParams.InverseQ, other.RsaParams.InverseQ ) && BytesEqual( RsaParams.D, other.RsaParams.D );
            } else if ( IsDsa() && other.IsDsa() ) {
                return BytesEqual( DsaParams.P, other.DsaParams.P ) && BytesEqual( DsaParams.Q, other.DsaParams.Q ) && BytesEqual( DsaParams.G, other.DsaParams.G ) && BytesEqual( DsaParams.Y, other.DsaParams.Y ) && BytesEqual( DsaParams.J, other.DsaParams.J ) && BytesEqual( DsaParams.X, other.DsaParams.X ) && BytesEqual( DsaParams.Seed, other.DsaParams.Seed ) && DsaParams.Counter == other.DsaParams.Counter;
            } else if ( IsEcdsa() && other.IsEcdsa() ) {
                return EcParams.F == other.EcParams.F && BytesEqual( EcParams.axs, other.EcParams.axs ) && BytesEqual( EcParams.T, other.EcParams.T ) && BytesEqual( EcParams.e, other.EcParams.e );
            } else if ( IsEdDsa() && other.IsEdDsa() ) {
                return EdParams.F == other.EdParams.F && BytesEqual( EdParams.axu, other.EdParams.axu ) && BytesEqual( EdParams.q, other.EdParams.q );
            } else return false;
        }

        /// <summary>
        /// New empty parameter structs replace the old ones rather than clearing the arrays inside
        /// them, so copies handed out earlier keep their contents.
        /// </summary>
        public void Reset() {
            KeyKind = 0;
            RsaParams = new RSAParameters();
            DsaParams = new DSAParameters();
            EcParams = new EdDsaKey();
            EdParams = new EdDsaKey();
            Properties.Clear();
        }

        /// <summary>
        /// Modulus and at least one of Exponent or D are required, or the method throws. DP, DQ and
        /// InverseQ are derived only when D, Exponent, P and Q are all present, and only those
        /// still null are filled, so supplied values are kept.
        /// </summary>
        private RSAParameters CompleteRsaParameters( RSAParameters parameters ) {
            if ( parameters.Modulus == null ) {
                string text = "RSA key data contained no modulus.";
                throw new SshException( 280, text );
            }
            if ( parameters.Exponent == null && parameters.D == null ) {
                string text2 = "RSA key data contained no public or private values.";
                throw new SshException( 280, text2 );
            }
            try {
                if ( parameters.D != null ) {
                    if ( parameters.Exponent != null && parameters.P != null && parameters.Q != null ) {
                        BigNum privateExponent = new BigNum( 1, parameters.D );
                        BigNum primeP = new BigNum( 1, parameters.P );
                        BigNum primeQ = new BigNum( 1, parameters.Q );
                        if ( parameters.DP == null ) {
                            parameters.DP = privateExponent.L( primeP.B( BigNum.afc ) ).D();
                        }
                        if ( parameters.DQ == null ) {
                            parameters.DQ = privateExponent.L( primeQ.B( BigNum.afc ) ).D();
                        }
                        if ( parameters.InverseQ == null ) {
                            parameters.InverseQ = primeQ.x( primeP ).D();
                        }
                    }
                }
            }
            catch ( Exception ) {
                string text3 = "Could not validate RSA key data.";
                throw new SshException( 280, text3 );
            }
            return parameters;
        }

        /// <summary>
        /// Y is derived from G, P and X only when it is absent, and an existing Y is not checked
        /// against X.
        /// </summary>
        private DSAParameters CompleteDsaParameters( DSAParameters parameters ) {
            if ( DsaParams.P == null || DsaParams.Q == null || parameters.G == null ) {
                string text = "DSA key data is missing one or more parameters.";
                throw new SshException( 280, text );
            }
            if ( parameters.Y == null && parameters.X == null ) {
                string text2 = "DSA key data contained no public or private values.";
                throw new SshException( 280, text2 );
            }
            if ( parameters.Y == null ) {
                BigNum generator = new BigNum( 1, parameters.G );
                BigNum prime = new BigNum( 1, parameters.P );
                BigNum privateValue = new BigNum( 1, parameters.X );
                parameters.Y = generator.s( privateValue, prime ).D();
            }
            return parameters;
        }

        public string GetKeyName() {
            // A name that was never set reads as an empty string rather than null.
            if ( !Properties.ContainsKey( "__KEY_NAME__" ) ) return ""; else return (string) Utilities.SyncGet( Properties, "__KEY_NAME__" );
        }

        public void SetKeyName(string name) { 
            Utilities.SyncSet( Properties, "__KEY_NAME__", name );
        }

        public void SetPublicKeyBody( byte[] body ) { 
            Utilities.SyncSet( Properties, "__PUBLIC_KEY_PEM_BODY__", body );
        }

        /// <summary>
        /// Without a stored body, SessionBase.emptyBytes is returned instead of null, so callers
        /// can read its length without a null check.
        /// </summary>
        public byte[] GetPublicKeyBody() {
            if ( !Utilities.SyncContains( Properties, "__PUBLIC_KEY_PEM_BODY__" ) ) {
                return SessionBase.emptyBytes;
            } else return (byte[]) Utilities.SyncGet( Properties, "__PUBLIC_KEY_PEM_BODY__" );
        }

        /// <summary>
        /// Two nulls count as equal and exactly one null as unequal; when both arrays are present,
        /// BufferComparer.e decides.
        /// </summary>
        private bool BytesEqual( byte[] first, byte[] second ) {
            if ( first == null && second == null ) return true; else if ( first != null && second != null && BufferComparer.e( first, second ) ) return true; else return false;
        }
    }
}
