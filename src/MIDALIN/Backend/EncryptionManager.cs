/*
 * Encrypts and decrypts UTF-8 text with Rijndael, deriving the cipher key and IV through
 * Rfc2898DeriveBytes from the static password and SALT. SetKey has to run before any other method,
 * since every method derives from key. Encrypt returns Base64 ciphertext, which Decrypt and
 * DecryptTextAssetResource reverse for a string or a Resources text asset, while DecryptFile reads
 * raw ciphertext bytes from a file.
 */
namespace MIDALIN.Backend {
	using System;
	using System.Text;
	using System.IO;
	using System.Security.Cryptography;
	using UnityEngine;
	
	public static class EncryptionManager {
		private static string key = null;
		public static readonly byte[] SALT = new Byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
		
		public static void SetKey(string k) {
			// Only the first call takes effect; later calls are ignored, even with a different
			// value.
			if (key == null) { key = k; }
		}
		
		public static string Decrypt(string input) {
			MemoryStream sourceStream = new MemoryStream(Convert.FromBase64String(input));
			RijndaelManaged alg = new RijndaelManaged();
			Rfc2898DeriveBytes RFC = new Rfc2898DeriveBytes(key, SALT);
			// The first 32 bytes become the key and the next 16 the IV; GetBytes continues the
			// derived stream, so this order must match Encrypt.
			CryptoStream cs = new CryptoStream(sourceStream, alg.CreateDecryptor(RFC.GetBytes(32), RFC.GetBytes(16)), CryptoStreamMode.Read);
			
			MemoryStream destinationStream = new MemoryStream();
			
			int value;
			// Reads one byte at a time until the CryptoStream reports -1 at end of data.
			while ((value = cs.ReadByte()) != -1) { destinationStream.WriteByte((byte)value); }
			
			cs.Close();
			sourceStream.Close();
			
			byte[] data = destinationStream.ToArray();
			
			destinationStream.Close();
			return Encoding.UTF8.GetString(data);
		}
		
		public static string Encrypt(string input) {
			RijndaelManaged alg = new RijndaelManaged();
			Rfc2898DeriveBytes RFC = new Rfc2898DeriveBytes(key, SALT);
			MemoryStream destinationStream = new MemoryStream();
			CryptoStream cs = new CryptoStream(destinationStream, alg.CreateEncryptor(RFC.GetBytes(32), RFC.GetBytes(16)), CryptoStreamMode.Write);
			
			byte[] workBytes = Encoding.UTF8.GetBytes(input);
			
			for (int i = 0; i < workBytes.Length; i++) { cs.WriteByte(workBytes[i]); }
			
			// Pads and writes the last block into destinationStream before its bytes are read;
			// even empty input yields one block.
			cs.FlushFinalBlock();
			cs.Close();
			
			// Closing cs also closes destinationStream, but MemoryStream.ToArray still returns the
			// contents of a closed stream.
			byte[] data = destinationStream.ToArray();
			
			destinationStream.Close();
			
			return Convert.ToBase64String(data);
		}
		
		public static MemoryStream DecryptFile(string inputFile) {
			using (FileStream sourceStream = new FileStream(inputFile, FileMode.Open, FileAccess.Read)) {
				RijndaelManaged alg = new RijndaelManaged();
				Rfc2898DeriveBytes RFC = new Rfc2898DeriveBytes(key, SALT);
				CryptoStream cs = new CryptoStream(sourceStream, alg.CreateDecryptor(RFC.GetBytes(32), RFC.GetBytes(16)), CryptoStreamMode.Read);
				
				MemoryStream destinationStream = new MemoryStream();
				
				int value;
				while ((value = cs.ReadByte()) != -1) { destinationStream.WriteByte((byte)value); }
				
				cs.Close();
				sourceStream.Close();
				
				// Rewound so the caller can read from the start; the caller owns and must close
				// the returned stream.
				destinationStream.Position = 0;
				return destinationStream;
			}
		}
		
		public static string DecryptTextAssetResource(string path) {
			TextAsset asset = Resources.Load("Protected/" + path) as TextAsset;
			MemoryStream sourceStream = new MemoryStream(Convert.FromBase64String(asset.text));
			RijndaelManaged alg = new RijndaelManaged();
			Rfc2898DeriveBytes RFC = new Rfc2898DeriveBytes(key, SALT);
			CryptoStream cs = new CryptoStream(sourceStream, alg.CreateDecryptor(RFC.GetBytes(32), RFC.GetBytes(16)), CryptoStreamMode.Read);
			
			MemoryStream destinationStream = new MemoryStream();
			
			int value;
			while ((value = cs.ReadByte()) != -1) { destinationStream.WriteByte((byte)value); }
			
			cs.Close();
			sourceStream.Close();
			
			byte[] data = destinationStream.ToArray();
			
			destinationStream.Close();
			return Encoding.UTF8.GetString(data);
		}
	}
}
