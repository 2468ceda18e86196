/*
 * Turns strings into Base64 ciphertext using either an embedded RSA public key or password-keyed
 * AES-256 in CBC mode, and reverses the AES case. EncryptAES and DecryptAES derive the key the
 * same way and share one static IV, so ciphertext decrypts only with the same password. The nested
 * Encrypter subclasses store their input and call the matching static method from GetString.
 */
using UnityEngine;

using System.Security.Cryptography;
using System.IO;


/**
 * 暗号化モジュール
 */
public class Encryption
{
    /** 公開鍵 */
    private static readonly string publicKey =
        "<RSAKeyValue>\n" +
        "<Modulus>v2Oy+I35lZ5AswLDPUnSo/9Nov+5As47JqGUse9UyiACDifvry3UAwf6QV2e/ZFwDqJUDa2RpH+WRMbygOgHY1cEZ7PfdmcOuQQSbhoAVMSAo8/zJ0GOLasnvsSH+lGbNn1genpd1jMdyYrOMNH2/oHMb0uXs/5VsCQLfhQCSDnDqRNKQT3xI3NyI/l+EvLY3koL/FJ+b/k6EPDH39SgUsjFOjuUlxcgUopGZCXHmfxURhyaADBXiK98FNoG0T8JX0Qa+hyIchyYLr+YS5BZZVWN9B8GMlMjPLDyIJsI/QMYWn0JScoGQMLJU3aex1gPjGYrmuN6lL7dJ+bKKAeXew==</Modulus>\n" +
        "<Exponent>AQAB</Exponent>\n" +
        "</RSAKeyValue>";

	/** 初期化ベクトル */
	private static readonly byte[] iv = new byte[16];

    /** 公開鍵での文字列暗号化 */
    public static string EncryptStringWithPublicKey(string sourceString) {
		// バイト列にエンコードする
		var plaintext =  System.Text.Encoding.UTF8.GetBytes( sourceString ) ;
	
		// RSAの作成
		var rsa = new RSACryptoServiceProvider() ;
		// 暗号化 
		rsa.FromXmlString( publicKey ) ;
		// false selects PKCS#1 v1.5 padding, which is random, so the same string encrypts
		// differently on each call; input longer than the modulus size minus 11 bytes throws a
		// CryptographicException.
		var encbytes = rsa.Encrypt( plaintext , false ) ;
		
		// Base64エンコードして文字列で返す
		return System.Convert.ToBase64String(encbytes) ;	
    }

    /** AES（共通鍵）暗号化 */
    public static string EncryptAES(string sourceString, string password) {
        // AES設定
        var aes = new AesManaged() ;
        aes.BlockSize = 128 ;
        aes.KeySize = 256 ;
        aes.Mode = CipherMode.CBC ;
        aes.Padding = PaddingMode.PKCS7 ;
        
        // キー設定
        byte[] key = new byte[32] ;
        byte[] passwordBytes = System.Text.Encoding.UTF8.GetBytes(password) ;
        // The password's UTF-8 bytes fill the 32-byte key: "abc" sets bytes 0–2 and zeroes the
        // other 29, and any bytes past the 32nd are dropped.
        for(int i = 0 ; i < key.Length ; i++) 
        {
            if(i < passwordBytes.Length) 
                key[i] = passwordBytes[i] ; 
            else 
                key[i] = 0 ;
        }

        // 暗号化して文字列にして返す
        byte[] plaintext = System.Text.Encoding.UTF8.GetBytes(sourceString) ;
        aes.Key = key ;
        aes.IV = iv ;
        ICryptoTransform encryptor = aes.CreateEncryptor() ;
        MemoryStream ms = new MemoryStream() ;
        CryptoStream cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write) ;
        // One final-block call pads to the next 16-byte boundary: 5 bytes become 16 (24 Base64
        // characters), and exactly 16 bytes become 32 because a full padding block is added.
        byte[] encryptedStr = encryptor.TransformFinalBlock(plaintext, 0, plaintext.Length) ;
        return System.Convert.ToBase64String(encryptedStr) ;
    }

	/** AES（共通鍵）復号化 */
	public static string DecryptAES(string sourceString, string password) 
	{
		// AES設定
		var aes = new AesManaged() ;
		aes.BlockSize = 128 ;
		aes.KeySize = 256 ;
		aes.Mode = CipherMode.CBC ;
		aes.Padding = PaddingMode.PKCS7 ;
		
		// キー設定
		byte[] key = new byte[32] ;
		byte[] passwordBytes = System.Text.Encoding.UTF8.GetBytes(password); ;
		// Input that is not valid Base64 throws a FormatException here, before any key setup.
		byte[] encryptedBytes = System.Convert.FromBase64String(sourceString);
		// This must build the key byte for byte as EncryptAES does, or its output will not
		// decrypt.
		for( int i = 0 ; i < key.Length ; i++ ) 
		{
			if( i < passwordBytes.Length )
			{
				key[i] = passwordBytes[i];
			}
			else
			{
				key[i] = 0;
			}
		}
		
		// 復号化して文字列にして返す
		aes.Key = key ;
		aes.IV = iv ;
		ICryptoTransform decryptor = aes.CreateDecryptor();
		MemoryStream ms = new MemoryStream( encryptedBytes );
		CryptoStream cs = new CryptoStream( ms, decryptor, CryptoStreamMode.Read );
		// A wrong password usually fails the PKCS7 padding check and throws a
		// CryptographicException instead of returning text.
		byte[] decryptedStr = decryptor.TransformFinalBlock( encryptedBytes, 0, encryptedBytes.Length );
		return System.Text.Encoding.UTF8.GetString( decryptedStr );
	}

    /** 暗号化類整理用クラス */
    public class Encrypter
    {	
        public virtual string GetString()
        {
            // Subclasses override this to return their own ciphertext.
            return string.Empty;
        }
    }

    /** AES暗号化 */
    public class AESEncrypter : Encrypter
    {	
        string src, key;
        public AESEncrypter( string src, string key) 
        {
            this.src = src;
            this.key = key;
        }

        public override string GetString() 
        {
            // Encrypts anew on each call; the fixed key and IV make repeated calls return the same
            // text.
            return Encryption.EncryptAES( src, key);
        }
    }

    /** 公開鍵暗号化 */
    public class PublicKeyEncrypter : Encrypter
    {
        string src;
        public PublicKeyEncrypter( string src) 
        {
            this.src = src;
        }

        public override string GetString()
        {
            return Encryption.EncryptStringWithPublicKey( src);
        }
    }
}
