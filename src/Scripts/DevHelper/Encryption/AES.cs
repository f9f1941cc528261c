/*
 * Turns UTF-8 text into base64 cipher text and back, both directions sharing one Transform that
 * builds a new Aes for each call with the key given at construction.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Dralato.Encryption
{
	/// AES-128 (ECB, PKCS7) of UTF-8 text, the cipher text in base64
	public class AES
	{
		private byte[] key;

		public AES(byte[] key)
		{
			this.key = key;
		}

		public string Cipher(string text)
		{
			return Convert.ToBase64String(Transform(Encoding.UTF8.GetBytes(text), true));
		}

		public string InvCipher(string text)
		{
			return Encoding.UTF8.GetString(Transform(Convert.FromBase64String(text), false));
		}

		private byte[] Transform(byte[] data, bool encrypt)
		{
			using (Aes aes = Aes.Create())
			{
				// The key's length chooses the AES key size, and a length Aes doesn't accept
				// throws here.
				aes.Key = key;
				aes.Mode = CipherMode.ECB;
				aes.Padding = PaddingMode.PKCS7;

				using (ICryptoTransform transform = encrypt ? aes.CreateEncryptor() : aes.CreateDecryptor())
				{
					// The whole input goes through in one call, padding added on encrypt and
					// removed on decrypt.
					return transform.TransformFinalBlock(data, 0, data.Length);
				}
			}
		}
	}
}
