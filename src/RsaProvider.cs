using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// Encrypts what the client sends the login server (the device id) with the server's RSA public key.
/// The key is a PEM text asset ("-----BEGIN PUBLIC KEY-----"), Resources "rsa_public_key"; the login
/// server holds the private half. Text is UTF-8, padded PKCS#1 v1.5, and the result Base64.
/// </summary>
public static class RsaProvider
{
	public const string KEY_ASSET = "rsa_public_key";

	private static RSA m_rsa;

	public static bool IsReady { get { return m_rsa != null; } }

	public static void Init()
	{
		TextAsset key = Resources.Load<TextAsset>(KEY_ASSET);
		if (key == null)
		{
			Debug.LogError("RsaProvider: no public key asset " + KEY_ASSET);
			return;
		}
		RSA rsa = RSA.Create();
		rsa.ImportFromPem(key.text);
		m_rsa = rsa;
	}

	public static string Encrypt(string text)
	{
		if (m_rsa == null)
			throw new InvalidOperationException("RsaProvider: no public key loaded");
		byte[] data = m_rsa.Encrypt(Encoding.UTF8.GetBytes(text), RSAEncryptionPadding.Pkcs1);
		return Convert.ToBase64String(data);
	}
}
