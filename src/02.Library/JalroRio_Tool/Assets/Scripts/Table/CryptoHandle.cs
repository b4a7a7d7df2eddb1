using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// 테이블, 서버 요청, 소켓 메시지의 암복호화.
/// AES-CBC (PKCS7), 키와 IV 는 주어진 문자열의 UTF-8 바이트 (키 16/24/32 바이트, IV 16 바이트),
/// 암호문은 Base64 텍스트.
/// </summary>
public static class CryptoHandle
{
	public static string Encode(string text, string key, string iv)
	{
		using (Aes aes = Create(key, iv))
		using (ICryptoTransform encryptor = aes.CreateEncryptor())
		{
			byte[] plain = Encoding.UTF8.GetBytes(text);
			byte[] cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
			return Convert.ToBase64String(cipher);
		}
	}

	public static string Decode(string text, string key, string iv)
	{
		using (Aes aes = Create(key, iv))
		using (ICryptoTransform decryptor = aes.CreateDecryptor())
		{
			byte[] cipher = Convert.FromBase64String(text);
			byte[] plain = decryptor.TransformFinalBlock(cipher, 0, cipher.Length);
			return Encoding.UTF8.GetString(plain);
		}
	}

	private static Aes Create(string key, string iv)
	{
		Aes aes = Aes.Create();
		aes.Mode = CipherMode.CBC;
		aes.Padding = PaddingMode.PKCS7;
		aes.Key = Encoding.UTF8.GetBytes(key);
		aes.IV = Encoding.UTF8.GetBytes(iv);
		return aes;
	}
}
