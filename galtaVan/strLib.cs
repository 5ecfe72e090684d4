using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Security.Cryptography;
using System.IO;


/// <summary>
/// String helpers: random strings, splitting and encryption
/// </summary>
public class strLib
{
    private string pass = "PLACEHOLDER_PASSPHRASE";
    private string salt = "PLACEHOLDER_SALT";
    private string alg = "SHA1";
    private int passIterations = 2;
    private string initVector = "PLACEHOLDER_IV16";
    private int keyLength = 256;

	public strLib()
	{
    }
    //----------------------------------------
      public string createRandomString(int strLen)
      {
          string characters = "bcdefghijkmnopqrstuvwxyBCDEFGHJKLMNOPQRSTUVWXY2345678";
          byte[] rdmBytes = new byte[strLen];

          RNGCryptoServiceProvider rdmProvider = new RNGCryptoServiceProvider();
          rdmProvider.GetBytes(rdmBytes);
          rdmProvider.Dispose();

          char[] rdmChars = new char[strLen];
          int charLen = characters.Length;

          for (int i = 0; i < strLen; i++)
          {
              rdmChars[i] = characters[rdmBytes[i] % charLen];
          }

          return new string(rdmChars);
      }

    //-----------------
    //----------------------------------------
    public string[] strSplit(string strToSplit, int limit)
    {
        string delimStr = "|";
        char[] delimiter = delimStr.ToCharArray();
        string[] strArr  = null;

        strArr = strToSplit.Split(delimiter, limit);

        return strArr;
    }
    //----------------------------------------
    //----------------------------------------
    public string strEnc(string plainText)
    {
        byte[] initVectorBytes;
        byte[] saltValueBytes;
        byte[] plainTextBytes;
        byte[] keyBytes;
        byte[] cipherTextBytes;
        
        // Convert our plaintext into a byte array.
        // Let us assume that plaintext contains UTF8-encoded characters.

        initVectorBytes = System.Text.Encoding.ASCII.GetBytes(initVector);
        saltValueBytes = System.Text.Encoding.ASCII.GetBytes(salt);
        plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);

        PasswordDeriveBytes password = new PasswordDeriveBytes(pass, 
                                                               saltValueBytes,
                                                               alg, 
                                                               passIterations);


        keyBytes = password.GetBytes(keyLength / 8);

        RijndaelManaged symmetricKey = new RijndaelManaged();
        symmetricKey.Mode = CipherMode.CBC;

        ICryptoTransform encryption = symmetricKey.CreateEncryptor(keyBytes, 
                                                                  initVectorBytes);

        MemoryStream memoryStream = new MemoryStream();

        CryptoStream cryptoStream = new CryptoStream(memoryStream,
                                                     encryption,
                                                     CryptoStreamMode.Write);
        // Encrypt Data
        cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
        cryptoStream.FlushFinalBlock();

        cipherTextBytes = memoryStream.ToArray();
        memoryStream.Close();
        cryptoStream.Close();

        string cipherText = Convert.ToBase64String(cipherTextBytes);


        return cipherText;
    }
    //----------------------------------------
    public string strDec(string strSource)
    {
        // Convert strings defining encryption key characteristics into byte
        // arrays. Let us assume that strings only contain ASCII codes.
        // If strings include Unicode characters, use Unicode, UTF7, or UTF8
        // encoding.
        byte[] initVectorBytes;

        initVectorBytes = System.Text.Encoding.ASCII.GetBytes(initVector);
        byte[] saltValueBytes;
        saltValueBytes = System.Text.Encoding.ASCII.GetBytes(salt);

        // Convert our ciphertext into a byte array.
        byte[] cipherTextBytes;
        try
        {
            cipherTextBytes = Convert.FromBase64String(strSource);
        }
        catch
        {
            return "error";
        }

        // First, we must create a password, from which the key will be
        // derived. This password will be generated from the specified
        // passphrase and salt value. The password will be created using
        // the specified hash algorithm. Password creation can be done in
        // several iterations.
        PasswordDeriveBytes password = new PasswordDeriveBytes(pass, 
                                                               saltValueBytes,
                                                               alg,
                                                               passIterations);

        // Use the password to generate pseudo-random bytes for the encryption
        // key. Specify the size of the key in bytes (instead of bits).
        byte[] keyBytes;
        keyBytes = password.GetBytes(keyLength / 8);

        // Create uninitialized Rijndael encryption object.
        RijndaelManaged symmetricKey = new RijndaelManaged();

        // It is reasonable to set encryption mode to Cipher Block Chaining
        // (CBC). Use default options for other symmetric key parameters.
        symmetricKey.Mode = CipherMode.CBC;

        // Generate decryptor from the existing key bytes and initialization
        // vector. Key size will be defined based on the number of the key
        // bytes.
        ICryptoTransform decryption = symmetricKey.CreateDecryptor(keyBytes,
                                                                   initVectorBytes);
        // Define memory stream which will be used to hold encrypted data.
        MemoryStream memoryStream = new MemoryStream(cipherTextBytes);

        // Define cryptographic stream (Read mode for decryption).
        CryptoStream cryptoStream = new CryptoStream(memoryStream,
                                                     decryption,
                                                     CryptoStreamMode.Read);
        // Since at this point we don't know what the size of decrypted data
        // will be, allocate the buffer long enough to hold ciphertext;
        // plaintext is never longer than ciphertext.
        byte[] plainTextBytes = new byte[cipherTextBytes.Length];

        // Start decrypting.
       
        int decryptedByteCount;
        try
        {
            decryptedByteCount = cryptoStream.Read(plainTextBytes,
                                                   0, 
                                                   plainTextBytes.Length);

            memoryStream.Close();
            cryptoStream.Close();
        }
        catch (CryptographicException)
        {
            return "error";
        }

        string plainText = System.Text.Encoding.UTF8.GetString(plainTextBytes, 
                                                               0, 
                                                               decryptedByteCount);
        
        return plainText;
    }
    //----------------------------------------
    //----------------------------------------
    public string strEncDec(string strSource)
    {
        int strLen = strSource.Length;

        char[] stream = strSource.ToCharArray();
        
        int code = 0;
        for (int i = 0; i < strLen; i++)
        {
            code = stream[i];

            if ((code % 2) == 0)
                code += 1;
            else
                code -= 1;

            stream[i] = Convert.ToChar(code);
        }
        return new string(stream);
    }

    //-------------------------
    //The light encryption adds 8 Random characters to the encoded string to make it different
    // than previously encrypted ones
    public string strLightEnc(string strSource)
    {
        return (this.createRandomString(8) + this.strEncDec(strSource));
    }
    public string strLightDec(string strSource)
    {
        return this.strEncDec(strSource.Substring(8));
    }
    //------------------------
}
