/*
 * Static helpers for DES encryption of strings, with the ciphertext Base64-encoded. The same ASCII
 * key string serves as both key and IV, so it must encode to the 8 bytes DES needs. Decrypt
 * reverses Encrypt only when given that same string.
 */
using System.Text;
using System.Security.Cryptography;
using System.IO;

public class DESEncryption {

	public static string Encrypt(string message, string salt)
	{
		// ASCII encoding turns characters outside ASCII into '?', so those characters do not
		// round-trip.
		byte[] messageArray = Encoding.ASCII.GetBytes( message);
		byte[] saltArray = Encoding.ASCII.GetBytes(salt);
		
		DESCryptoServiceProvider code_decode = new DESCryptoServiceProvider();
		ICryptoTransform encrypt = code_decode.CreateEncryptor(saltArray, saltArray);
		CryptoStreamMode write_mode = CryptoStreamMode.Write; 
		MemoryStream memory_stream = new MemoryStream();
		CryptoStream crypto_stream = new CryptoStream(memory_stream, encrypt, write_mode);
		
		crypto_stream.Write(messageArray, 0, messageArray.Length);
		// FlushFinalBlock writes the padded final block; without it the last block would be
		// missing from the output.
		crypto_stream.FlushFinalBlock();
		
		byte[] resultsArray = new byte[memory_stream.Length];
		memory_stream.Position = 0;
		memory_stream.Read(resultsArray, 0, resultsArray.Length);
		string resultString = System.Convert.ToBase64String(resultsArray);
		
		return resultString;
	}
	
	public static string Decrypt(string encryptedMessage, string password)
	{
		// The input must be Base64 of ciphertext made with the same key; otherwise the decode or
		// the padding check throws.
		byte[] encryptedArray = System.Convert.FromBase64String(encryptedMessage);
		byte[] passwordArray = Encoding.ASCII.GetBytes(password);
		
		DESCryptoServiceProvider code_decode = new DESCryptoServiceProvider();
		ICryptoTransform decrypt = code_decode.CreateDecryptor(passwordArray, passwordArray);
		CryptoStreamMode write_mode = CryptoStreamMode.Write; 
		MemoryStream memory_stream = new MemoryStream();
		CryptoStream crypto_stream = new CryptoStream(memory_stream, decrypt, write_mode);
		
		crypto_stream.Write(encryptedArray, 0, encryptedArray.Length);
		crypto_stream.FlushFinalBlock();
		
		byte[] resultsArray = new byte[memory_stream.Length];
		memory_stream.Position = 0;
		memory_stream.Read(resultsArray, 0, resultsArray.Length);
		string resultString = Encoding.ASCII.GetString(resultsArray);
		
		return resultString;
	}
	
	/// <summary>
	/// Generates a random DES key and returns its bytes decoded as an ASCII string.
	/// </summary>
	public static string GenerateKey()
	{
		DES des = new DESCryptoServiceProvider();
		des.GenerateKey();
		return Encoding.ASCII.GetString(des.Key);
	}
}
