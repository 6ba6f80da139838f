using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// PlayerPrefs with the values stored AES-encrypted (key from App.Key, IV from App.KaPtermga), so
/// the saved data cannot be read or edited as plain text. Ints are kept as their text.
/// </summary>
public class EncryptPrefs
{
	public static void Set(string key, string value)
	{
		PlayerPrefs.SetString(key, Encrypt(value ?? string.Empty));
	}

	public static void Set(string key, int value)
	{
		Set(key, value.ToString());
	}

	/// <summary>
	/// A missing key, or a value that does not decrypt, gives defaultValue.
	/// </summary>
	public static string GetString(string key, string defaultValue = "")
	{
		string text = PlayerPrefs.GetString(key, string.Empty);
		if (string.IsNullOrEmpty(text)) {
			return defaultValue;
		}
		try {
			return Decrypt(text);
		} catch (FormatException) {
			return defaultValue;
		} catch (CryptographicException) {
			return defaultValue;
		}
	}

	public static int GetInt(string key, int defaultValue = 0)
	{
		int value;
		return int.TryParse(GetString(key, string.Empty), out value) ? value : defaultValue;
	}

	private static Aes CreateAes()
	{
		Aes aes = Aes.Create();
		aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(App.Key));
		aes.IV = MD5.HashData(Encoding.UTF8.GetBytes(App.KaPtermga));
		return aes;
	}

	private static string Encrypt(string value)
	{
		using (Aes aes = CreateAes()) {
			return Convert.ToBase64String(aes.EncryptCbc(Encoding.UTF8.GetBytes(value), aes.IV));
		}
	}

	private static string Decrypt(string text)
	{
		using (Aes aes = CreateAes()) {
			return Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String(text), aes.IV));
		}
	}
}
