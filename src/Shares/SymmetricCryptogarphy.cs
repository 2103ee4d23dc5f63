/*
 * Wraps the framework's symmetric ciphers so a caller picks an algorithm once, makes a key and IV,
 * and turns strings into encrypted bytes and back. Each GenerateKey overload builds a fresh
 * provider for the chosen type, applies any requested sizes, then generates the key and IV. The
 * returned object is what EncryptData and DecryptData take, so decryption needs that object or one
 * with the same key, IV, mode and padding.
 */
using System.IO;
using System.Security;
using System.Security.Cryptography;

namespace AlmeVo.Shares
{
    internal class SymmetricCryptogarphy
    {
        #region Private Variables
        /// <summary>
        /// The only constructor overwrites this value, so the initializer never survives
        /// construction.
        /// </summary>
        private SymmetricAlgorimthType _algorithmType = SymmetricAlgorimthType.DES;
        #endregion

        #region Constructors
        public SymmetricCryptogarphy(SymmetricAlgorimthType algorithmKey)
        {
            _algorithmType = algorithmKey;
        }
        #endregion

        #region Properties
        public SymmetricAlgorimthType AlgorithmType
        {
            get { return _algorithmType; }
        }
        #endregion

        #region Public Methods

        public SymmetricAlgorithm GenerateKey()
        {
            SymmetricAlgorithm symKey = GetCryptoServiceProvider(_algorithmType);
            symKey.GenerateKey();
            symKey.GenerateIV();
            return symKey;
        }

        public SymmetricAlgorithm GenerateKey(int keySize)
        {
            SymmetricAlgorithm symKey = GetCryptoServiceProvider(_algorithmType);
            // Sizes are set before GenerateKey so the new key has that length; a size the
            // algorithm does not support makes the setter throw.
            symKey.KeySize = keySize;
            symKey.GenerateKey();
            symKey.GenerateIV();
            return symKey;
        }

        public SymmetricAlgorithm GenerateKey(int blockSize, int keySize)
        {
            SymmetricAlgorithm symKey = GetCryptoServiceProvider(_algorithmType);
            // Block size comes first because the IV from GenerateIV is one block long, e.g. a
            // 128-bit block gives a 16-byte IV.
            symKey.BlockSize = blockSize;
            symKey.KeySize = keySize;
            symKey.GenerateKey();
            symKey.GenerateIV();
            return symKey;
        }

        public byte[] EncryptData(SymmetricAlgorithm key, string data)
        {
            //Create the memory streams to handle the output
            MemoryStream msEncrypt = new MemoryStream();
            CryptoStream encStream = new CryptoStream(
                msEncrypt, key.CreateEncryptor(), CryptoStreamMode.Write);
            // StreamWriter encodes the text as UTF-8 by default, which StreamReader in DecryptData
            // reads back the same way.
            StreamWriter msEncryptWriter = new StreamWriter(encStream);
            //Write all data to the stream.
            msEncryptWriter.Write(data);
            //Release the handles to the streams
            msEncryptWriter.Close();
            // Closing flushes the final padded block into the memory stream; calling ToArray
            // before this would lose it. ToArray still works after the memory stream is closed.
            encStream.Close();
            //Get the array of bytes from the encrypted data
            byte[] outBytes = msEncrypt.ToArray();
            msEncrypt.Close();
            //Return the array of bytes as the outputdata
            return outBytes;
        }

        public string DecryptData(SymmetricAlgorithm key, byte[] data)
        {
            //Create the memory streams to handle the input
            MemoryStream msDecrypt = new MemoryStream(data);
            CryptoStream decStream = new CryptoStream(
                msDecrypt, key.CreateDecryptor(), CryptoStreamMode.Read);
            // A wrong key or IV usually surfaces in ReadToEnd as a padding error rather than as
            // garbled text.
            StreamReader msDecryptReader = new StreamReader(decStream);
            //Read all data from the stream.
            string outString = msDecryptReader.ReadToEnd();

            //Release the handles to the streams
            msDecryptReader.Close();
            decStream.Close();
            msDecrypt.Close();
            return outString;
        }

        #endregion
        #region Private Methods

        private SymmetricAlgorithm GetCryptoServiceProvider(
            SymmetricAlgorimthType algorithmType)
        {
            switch (algorithmType)
            {
                case SymmetricAlgorimthType.DES:
                    return new DESCryptoServiceProvider();
                case SymmetricAlgorimthType.RC2:
                    return new RC2CryptoServiceProvider();
                case SymmetricAlgorimthType.Rijndael:
                    return new RijndaelManaged();
                case SymmetricAlgorimthType.TripleDES:
                    return new TripleDESCryptoServiceProvider();
                // Any value outside the four named ones falls back to Rijndael.
                default:
                    return new RijndaelManaged();
            }
        }
        #endregion

    }

    public enum SymmetricAlgorimthType
    {
        DES,
        RC2,
        Rijndael,
        TripleDES
    }
}
