/*
 * Encrypts and decrypts byte arrays with DES, using a key derived from a password string. Each
 * call builds a fresh provider and transform, so Decrypt needs the same password used for Encrypt.
 */
using System.Security.Cryptography;
using UnityEngine;

public class SimpleCrypt
{
	private static DESCryptoServiceProvider CreateCryptoTransform(string password)
	{
		DESCryptoServiceProvider dESCryptoServiceProvider = new DESCryptoServiceProvider();
		byte[] array = new byte[8];
		// The key takes the low byte of each of the first eight characters, and longer passwords
		// are cut at eight. Shorter ones are padded with the slot index, so "ab" yields 97, 98, 2,
		// 3, 4, 5, 6, 7. The same array also serves as the IV.
		int num = Mathf.Min(password.Length, 8);
		int i;
		for (i = 0; i < num; i++)
		{
			array[i] = (byte)password[i];
		}
		while (i < 8)
		{
			array[i] = (byte)i;
			i++;
		}
		dESCryptoServiceProvider.Key = array;
		dESCryptoServiceProvider.IV = array;
		return dESCryptoServiceProvider;
	}

	public static byte[] Encrypt(byte[] data, string password)
	{
		DESCryptoServiceProvider dESCryptoServiceProvider = SimpleCrypt.CreateCryptoTransform(password);
		ICryptoTransform cryptoTransform = dESCryptoServiceProvider.CreateEncryptor();
		// The whole array is processed in one call, using the provider's default mode and padding.
		byte[] result = cryptoTransform.TransformFinalBlock(data, 0, data.Length);
		cryptoTransform.Dispose();
		return result;
	}

	public static byte[] Decrypt(byte[] data, string password)
	{
		DESCryptoServiceProvider dESCryptoServiceProvider = SimpleCrypt.CreateCryptoTransform(password);
		ICryptoTransform cryptoTransform = dESCryptoServiceProvider.CreateDecryptor();
		byte[] result = cryptoTransform.TransformFinalBlock(data, 0, data.Length);
		cryptoTransform.Dispose();
		return result;
	}
}
