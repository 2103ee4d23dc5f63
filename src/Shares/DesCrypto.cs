/*
 * Encrypts and decrypts one line of text with DES. Either overload of generate turns a string
 * password into a DES algorithm object in ECB mode, one with a fresh IV and one with a saved IV.
 * Encrypt and Decrypt then run the text through a CryptoStream over a MemoryStream using that
 * object. The constructor only shows a round trip with a random key through Base64.
 */
using System;
using System.Security.Cryptography;
using System.IO;
using System.Text;

namespace AlmeVo.Shares
{
    class DesCrypto
    {
        public DesCrypto() {

            // this is how to encrypt/decrypt in a single step:  
            DESCryptoServiceProvider key = new DESCryptoServiceProvider();
            // Encrypt and Decrypt must get the same algorithm object, or one rebuilt with the same
            // key, IV and mode.
            byte[] tmp = Encrypt("My Plain Text", key);
            String cypher = Convert.ToBase64String(tmp);

            string PlainText = Decrypt(Convert.FromBase64String(cypher), key);
        }

        public static SymmetricAlgorithm generate(string strKey)
        {
            SymmetricAlgorithm dkey;

            UTF8Encoding textConverter = new UTF8Encoding();
            dkey = new DESCryptoServiceProvider();

            dkey.Mode = CipherMode.ECB;

            //*** Get secret key from the user to secure it.
            if (strKey.Length > dkey.Key.Length)
                strKey = strKey.Substring(0, dkey.Key.Length);

            else if (strKey.Length < 8)
                strKey = (strKey + "********").Substring(0, 8);

            // DES keys are eight bytes, so the string has just been cut or padded with asterisks
            // to eight characters: "abc" becomes "abc*****" and "longpassword" becomes "longpass".
            dkey.Key = textConverter.GetBytes(strKey);

            // A random IV is made here; the two-argument overload takes a saved IV back so the
            // same settings can be rebuilt later.
            dkey.GenerateIV();

            return dkey;
        }

        public static SymmetricAlgorithm generate(string strKey, byte[] myIV)
        {
            SymmetricAlgorithm dkey;

            UTF8Encoding textConverter = new UTF8Encoding();
            dkey = new DESCryptoServiceProvider();

            dkey.Mode = CipherMode.ECB;

            // Same length rule as the one-argument overload, so one password string always yields
            // the same key bytes.
            if (strKey.Length > dkey.Key.Length)
                strKey = strKey.Substring(0, dkey.Key.Length);

            else if (strKey.Length < 8)
                strKey = (strKey + "********").Substring(0, 8);

            dkey.Key = textConverter.GetBytes(strKey);

            //*** retrieve Saved Intialization Vector (IV)
            dkey.IV = myIV;

            return dkey;
        }


        public static byte[] Encrypt(string PlainText, SymmetricAlgorithm key)
        {
            //*** create memory stream
            MemoryStream outStream = new MemoryStream();

            //*** create crypto stream
            CryptoStream encStream = new CryptoStream(outStream,
                                                      key.CreateEncryptor(),
                                                      CryptoStreamMode.Write);

            //*** create text stream
            StreamWriter txtStream = new StreamWriter(encStream);

            //*** write to the stream - we need to make sure it's encrypted
            txtStream.WriteLine(PlainText);

            // Closing the writer flushes it and closes the CryptoStream beneath it, which writes
            // the final padded block. WriteLine has also added a line terminator after the text.
            // MemoryStream.ToArray still returns the bytes after the stream is closed.
            txtStream.Close();
            encStream.Close();

            //*** resulting output
            byte[] b = outStream.ToArray();
            outStream.Close();
            return b;
        }

        /// <summary>
        /// Reads only the first line of the decrypted text, which drops the terminator Encrypt
        /// added. Plain text that itself held a line break comes back cut at that break.
        /// </summary>
        public static string Decrypt(byte[] CypherText, SymmetricAlgorithm key)
        {

            //*** create memory stream (using our resultant bytes
            MemoryStream inStream = new MemoryStream(CypherText);

            //*** create crypto stream
            CryptoStream decStream = new CryptoStream(inStream,
                                                      key.CreateDecryptor(),
                                                      CryptoStreamMode.Read);

            //*** create text stream
            StreamReader txtStream = new StreamReader(decStream);

            //*** read the decrypted stream
            string PlainText = txtStream.ReadLine();

            txtStream.Close();
            decStream.Close();
            inStream.Close();

            return PlainText;
        }	
    }
}
