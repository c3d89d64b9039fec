/*
 * Maps SSH cipher and MAC algorithm names to sizes in bytes, by exact string match for ciphers and
 * ordinal prefix match for MACs. Any name not listed throws SshException with code 1005 and a
 * message naming the algorithm. The methods are static and keep no state.
 */
using System;

namespace SftpClient {
	internal sealed class CipherSizes {

		public static int GetBlockSize (string bd) {
			if (bd.Equals("aes256-cbc") || bd.Equals("aes256-ctr") || bd.Equals("aes192-cbc") || bd.Equals("aes192-ctr") || bd.Equals("aes128-cbc") || bd.Equals("aes128-ctr")) {
				return 16;
			} else if (bd.Equals("3des-cbc") || bd.Equals("3des-ctr")) {
				return 8;
			} else if (bd.Equals("cast128-cbc")) {
				return 8;
			} else if (bd.Equals("blowfish-cbc")) {
				return 8;
			} else if (bd.Equals("arcfour") || bd.Equals("arcfour128") || bd.Equals("arcfour256")) {
				// The arcfour names are stream ciphers with no block, so the block size is 0.
				return 0;
			} else if (bd.Equals("aes128-gcm@openssh.com") || bd.Equals("aes256-gcm@openssh.com") || bd.Equals("AEAD_AES_128_GCM") || bd.Equals("AEAD_AES_256_GCM")) {
				// The GCM names give 12 here, although they use AES like the names above that give
				// 16.
				return 12;
			} else if (bd.Equals("chacha20-poly1305@openssh.com")) {
				return 8;
			} else {
				String be = "Cipher algorithm \"" + bd + "\" not supported.";
				throw new SshException(1005, be);
			}
		}

		public static int GetKeySize(string bd) {
			if (bd.Equals("aes256-cbc") || bd.Equals("aes256-ctr") || bd.Equals("aes256-gcm@openssh.com") || bd.Equals("AEAD_AES_256_GCM")) {
				return 32;
			} else if (bd.Equals("aes192-cbc") || bd.Equals("aes192-ctr")) {
				return 24;
			} else if (bd.Equals("aes128-cbc") || bd.Equals("aes128-ctr") || bd.Equals("aes128-gcm@openssh.com") || bd.Equals("AEAD_AES_128_GCM")) {
				return 16;
			} else if (bd.Equals("3des-cbc") || bd.Equals("3des-ctr")) {
				return 24;
			} else if (bd.Equals("cast128-cbc")) {
				return 16;
			} else if (bd.Equals("blowfish-cbc")) {
				return 16;
			} else if (bd.Equals("arcfour") || bd.Equals("arcfour128")) {
				return 16;
			} else if (bd.Equals("arcfour256")) {
				return 32;
			} else if (bd.Equals("chacha20-poly1305@openssh.com")) {
				// This is 64 bytes, twice the 32 of arcfour256 and the AES-256 names.
				return 64;
			} else {
				String be = "Cipher algorithm \"" + bd + "\" not supported.";
				throw new SshException(1005, be);
			}
		}

		public static int GetMacSize(string bd, bool be) {
			if (bd.StartsWith("hmac-sha1", StringComparison.Ordinal)) {
				// Prefix matching gives any longer name that starts with a listed text the same
				// size, so every umac- name gets 16. For hmac-sha1 the flag picks 16 when true and
				// 20 when false.
				return be ? 16 : 20;
			} else if (bd.StartsWith("hmac-md5", StringComparison.Ordinal)) {
				return 16;
			} else if (bd.StartsWith("hmac-sha2-256", StringComparison.Ordinal)) {
				return 32;
			} else if (bd.StartsWith("hmac-sha2-512", StringComparison.Ordinal)) {
				return 64;
			} else if (bd.StartsWith("hmac-ripemd160", StringComparison.Ordinal)) {
				return 20;
			} else if (bd.StartsWith("umac-", StringComparison.Ordinal)) {
				return 16;
			} else {
				String bf = "HMAC algorithm \"" + bd + "\" not supported.";
				throw new SshException(1005, bf);
			}
		}

	}
}
