/*
 * On a click, runs the inspector-set string and password through EncryptAES or DecryptAES and logs
 * the result as a warning. Both use the same field, so it must hold Base64 ciphertext before
 * decrypting.
 */
using UnityEngine;


public class TestEncryption : SingletonMonoBehaviour<TestEncryption>
{
	[SerializeField]
	string encryption;
	[SerializeField]
	string password;

	public void OnEncryptionClick()
	{
		string encrypted = Encryption.EncryptAES( encryption, password );
		Debug.LogWarning(encrypted);
	}

	public void OnDecryptionClick()
	{
		string decrypted = Encryption.DecryptAES( encryption, password );
		Debug.LogWarning(decrypted);
	}
}
