using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// A simple helper class for performing Cipher tasks
/// </summary>
public class CipherHelper
{
	#region AES
	/// <summary>
	/// Encrypts a string using AES 256
	/// </summary>
	/// <param name="value">The string to encrypt</param>
	/// <param name="password">A password to use as an encryption key</param>
	/// <param name="salt">A salt to be used in the encryption, this is also needed to decrypt</param>
	/// <returns>An encrypted string in Base64 format</returns>
	public static string EncryptAES(string value, string password, string salt)
	{
		// Strings are padded with spaces before encoding, and the bytes are then cut or
		// zero-filled to 32 and 16. This gives an AES-256 key and a 16-byte IV. Longer inputs are
		// cut at the byte limit.
		if (password.Length < 32)
		{
			password = password.PadRight(32, ' ');
		}
		
		if (salt.Length < 16)
		{
			salt = salt.PadRight(16, ' ');
		}

		UTF8Encoding utf8 = new UTF8Encoding();
		byte[] pw = utf8.GetBytes(password);
		Array.Resize(ref pw, 32);
		byte[] slt = utf8.GetBytes(salt);
		Array.Resize(ref slt, 16);
		return EncryptAES(value, pw, slt);
	}
	
	/// <summary>
	/// Encrypts a string using AES 256
	/// </summary>
	/// <param name="value">The string to encrypt</param>
	/// <param name="password">A byte array representing a password</param>
	/// <param name="salt">A byte array representing a salt for encryption (needed for decryption)</param>
	/// <returns>An encrypted string in Base64 format</returns>
	public static string EncryptAES(string value, byte[] password, byte[] salt)
	{
		//Create our Instance
		var algo = new AesManaged();
		// Zero padding fills the last block with zero bytes. The text is written as UTF-16, so
		// decryption needs the same key, IV, padding and encoding.
		algo.Padding = PaddingMode.Zeros;

		var e = algo.CreateEncryptor(password, salt);
		
		string ret;
		using (var ms = new MemoryStream())
		{
			using (var cs = new CryptoStream(ms, e, CryptoStreamMode.Write))
			{
				using (var sw = new StreamWriter(cs, System.Text.Encoding.Unicode))
				{						
					sw.Write(value);
				}
			}

			// Read only after the CryptoStream is disposed, because disposing writes the final
			// block.
			ret = Convert.ToBase64String(ms.ToArray());
		}
		return ret;
	}
	#endregion
}
