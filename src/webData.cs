/*
 * Holds the server base address and shared request helpers used by user: a connectivity probe with
 * a six-second limit, a fetch of a per-session random key, query-string encryption, and a parser
 * for the server's "name:value" line responses. Results reach callers through the public flags
 * conn, timeOut and gotRandKey, which are read after each coroutine runs to its end. enc wraps AES
 * in CBC mode with a key hashed by SHA-256 from a password string, and exchanges data as Base64.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Text;
using System.IO;
using System.Security.Cryptography;

public class webData : MonoBehaviour
{

	public static webData instance;

	public bool gotRandKey;

	public string website;
	public bool conn;
	public bool timeOut;
	public user user;

	public string textResult;

	void Start()
	{
		instance = GetComponent<webData>();
		// Overwrites whatever address the inspector holds each time Start runs.
		website = "https://Cylemex.net";
	}

	public IEnumerator checkConnection()
	{
		// waited accumulates Time.deltaTime per frame. Once it exceeds 6 seconds, timeOut is set
		// and the coroutine exits without touching conn.
		float waited = 0f;
		timeOut = false;
		WWW wwwCheck = new WWW(website + "/actions.php?action=connected");
		while (!wwwCheck.isDone && string.IsNullOrEmpty(wwwCheck.error))
		{
			waited += Time.deltaTime;
			if (waited > 6f)
			{
				timeOut = true;
				wwwCheck.Dispose();
				yield break;
			}
			yield return null;
		}

		// A missing "connected" line yields "null" from GET and is treated like an empty value or
		// a transport error.
		if (GET(wwwCheck.text, "connected") == string.Empty || GET(wwwCheck.text, "connected") == "null" || !string.IsNullOrEmpty(wwwCheck.error))
		{
			conn = false;
			popMessage.show("There is no internet connection.", popMessage.type.alert);

			user.waitingScreen(false);
		}
		else conn = true;
		wwwCheck.Dispose();

		yield return 0;
	}

	public IEnumerator getRandKey()
	{
		gotRandKey = false;

		// The username is escaped because it goes into the query directly.
		string actionUrl = website + "/auth.php?auth=getrandkey&username=" + Uri.EscapeDataString(user.currentUser.username);
		WWW www = new WWW(actionUrl);
		while (!www.isDone && string.IsNullOrEmpty(www.error))
			yield return null;

		// The server's rand_key value is decrypted with the user's password. A wrong password or a
		// bad value makes DecryptString return an empty string, which the check below turns into
		// gotRandKey false. Any U+0005 characters are stripped from the result.
		user.currentUser.rand_key = enc.DecryptString(GET(www.text, "rand_key"), user.currentUser.password).Replace("\u0005", string.Empty);

		textResult = www.text;
		www.Dispose();

		if (user.currentUser.rand_key == "null" || user.currentUser.rand_key == string.Empty)
		{
			gotRandKey = false;
			yield break;
		}

		gotRandKey = true;
	}

	/// <summary>
	/// Encrypts everything between the first and second '?' with rand_key, then encrypts that
	/// result again with the password. For example, "base/actions.php?action=x&amp;username=a"
	/// becomes "base/actions.php?data=&lt;Base64&gt;&amp;username=a". A URL without '?' makes
	/// Url[1] throw IndexOutOfRangeException.
	/// </summary>
	public string encData(string data, string key)
	{
		string[] Url = data.Split(new char[] { '?' });

		string enckey = enc.EncryptString(Url[1], user.currentUser.rand_key);
		enckey = enc.EncryptString(enckey, user.currentUser.password);

		string data_ = Url[0] + "?data=" + enckey + "&username=" + Uri.EscapeDataString(user.currentUser.username);

		return data_;

	}

	/// <summary>
	/// Splits the response into lines and each line at ':', then returns the text between the first
	/// and second colon of the first line whose name matches exactly. For example, "a:b:c" gives
	/// "b", and a trailing '\r' stays in the value. It returns "null" when no line matches.
	/// </summary>
	public static string GET(string text, string var)
	{
		string[] lines = text.Split('\n');
		foreach (string line in lines)
		{
			string[] vars = line.Split(':');

			if (vars.Length < 2) continue;

			string v = vars[0];
			if (v == var)
			{
				return vars[1];
			}
		}

		return "null";
	}


}

/// <summary>
/// Both methods derive a 32-byte AES key from the SHA-256 hash of the password's ASCII bytes and
/// set the IV from a fresh 16-byte array. Text goes through Encoding.ASCII, so non-ASCII characters
/// become '?'.
/// </summary>
public static class enc
{
	public static string EncryptString(string plainText, string password)
	{
		SHA256 mySHA256 = SHA256Managed.Create();
		byte[] key = mySHA256.ComputeHash(Encoding.ASCII.GetBytes(password));
		byte[] iv = new byte[16];

		Aes aes = Aes.Create();
		aes.Mode = CipherMode.CBC;
		aes.Key = key;
		aes.IV = iv;

		MemoryStream memoryStream = new MemoryStream();

		ICryptoTransform aesEncryptor = aes.CreateEncryptor();
		CryptoStream cryptoStream = new CryptoStream(memoryStream, aesEncryptor, CryptoStreamMode.Write);

		byte[] plainBytes = Encoding.ASCII.GetBytes(plainText);

		cryptoStream.Write(plainBytes, 0, plainBytes.Length);
		cryptoStream.FlushFinalBlock();

		byte[] cipherBytes = memoryStream.ToArray();

		memoryStream.Close();
		cryptoStream.Close();

		string cipherText = Convert.ToBase64String(cipherBytes, 0, cipherBytes.Length);

		return cipherText;
	}

	/// <summary>
	/// Any exception from Base64 decoding or decryption, such as a padding error caused by a wrong
	/// password, is caught and logged, and an empty string is returned. Callers treat an empty
	/// string as failure.
	/// </summary>
	public static string DecryptString(string cipherText, string password)
	{
		SHA256 mySHA256 = SHA256Managed.Create();
		byte[] key = mySHA256.ComputeHash(Encoding.ASCII.GetBytes(password));
		byte[] iv = new byte[16];

		Aes aes = Aes.Create();
		aes.Mode = CipherMode.CBC;
		aes.Key = key;
		aes.IV = iv;

		MemoryStream memoryStream = new MemoryStream();

		ICryptoTransform aesDecryptor = aes.CreateDecryptor();
		CryptoStream cryptoStream = new CryptoStream(memoryStream, aesDecryptor, CryptoStreamMode.Write);

		string plainText = string.Empty;

		try
		{
			byte[] cipherBytes = Convert.FromBase64String(cipherText);

			cryptoStream.Write(cipherBytes, 0, cipherBytes.Length);
			cryptoStream.FlushFinalBlock();

			byte[] plainBytes = memoryStream.ToArray();

			plainText = Encoding.ASCII.GetString(plainBytes, 0, plainBytes.Length);

		}
		catch (System.Exception)
		{
			Debug.Log("Could not decrypt!");
		}
		finally
		{
			memoryStream.Close();
			cryptoStream.Close();
		}

		return plainText;
	}

}
