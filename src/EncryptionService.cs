using System;
using System.Security.Cryptography;
using System.Text;

internal static class EncryptionService
{
	/// <summary>
	/// Lower-case hex SHA-1 of the UTF-8 text (reward server request signature).
	/// </summary>
	internal static string GetSHA1Hash(string text)
	{
		return Convert.ToHexStringLower(SHA1.HashData(Encoding.UTF8.GetBytes(text)));
	}
}
