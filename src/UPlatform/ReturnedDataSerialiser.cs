/**
 * Provides generic writing and reading of CDNData-based objects to secure local storage.
 * */

using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace UPlatform
{
    public class ReturnedDataSerialiser
    {
        /// <summary>
        /// Both transforms are built once in the constructor from _ekb and _iv and reused for every
        /// call on this instance.
        /// </summary>
        private ICryptoTransform _encryptionTransform;
        private ICryptoTransform _decryptionTransform;
        private UTF8Encoding _UTFEncoder;
        /// <summary>
        /// Chooses whether Serialise and Deserialise pass text through _Encrypt and _Decrypt; a
        /// file must be read with the same setting used to write it.
        /// </summary>
        private bool _encrypt_data;

        /// <summary>
        /// Key bytes given to the Rijndael cipher; _iv is the matching initialisation vector, and
        /// both must stay identical between writing and reading a cache file.
        /// </summary>
        private byte[] _ekb = 
        {
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00
        };

        private byte[] _iv = 
        {
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00
        };

        /// <summary>
        /// NO PARAM CONSTRUCTOR will result in serialised objects being encrypted 
        /// </summary>
        public ReturnedDataSerialiser()
        {
            // The managed Rijndael cipher keeps its default block size, mode and padding, so only
            // the key and IV are supplied.
            var rijndaelCipher = new RijndaelManaged();
            _encryptionTransform = rijndaelCipher.CreateEncryptor(this._ekb, this._iv);
            _decryptionTransform = rijndaelCipher.CreateDecryptor(this._ekb, this._iv);
            _UTFEncoder = new System.Text.UTF8Encoding();
            _encrypt_data = true;
        }

        /// <summary>
        /// Constructor overload allowing you to specify the encryption/decryption
        /// </summary>
        /// <param name="enc"></param>
        public ReturnedDataSerialiser(bool enc)
        {
            var rijndaelCipher = new RijndaelManaged();
            _encryptionTransform = rijndaelCipher.CreateEncryptor(this._ekb, this._iv);
            _decryptionTransform = rijndaelCipher.CreateDecryptor(this._ekb, this._iv);
            _UTFEncoder = new System.Text.UTF8Encoding();
            _encrypt_data = enc;
        }

        /// <summary>
        /// Serialise an object to secure local storage.
        /// </summary>
        /// <param name="saveme">Data to save as JSON object</param>
        /// <param name="fileName">Name of file</param>
        public void Serialise(string saveme, string fileName)
        {
            // The path is formed by appending fileName directly to the persistent data path with
            // no separator, so any separator must come from fileName itself.
            Debug.Log(Application.persistentDataPath + fileName);
            try
            {
                string json;
                if(_encrypt_data)
                {
                    json = _Encrypt(saveme);
                } else {
                    json = saveme;
                }
                    
                // Overwrites any existing file; every failure, including encryption or I/O errors,
                // is only logged and not rethrown.
                File.WriteAllText(Application.persistentDataPath+fileName, json);
            }
            catch(Exception e)
            {
                Debug.Log(e);
            }
        }

        /// <summary>
        /// Deserialise an object from secure local storage.
        /// </summary>
        /// <param name="cacheFileName">Name of file to deserialise</param>
        public string Deserialise(string cacheFileName)
        {
            try
            {
                // A missing or unreadable file, or text that fails to decrypt, lands in the catch
                // below and yields an empty string.
                string jsonString = File.ReadAllText(Application.persistentDataPath + cacheFileName);
                
                if (_encrypt_data)
                {
                    return _Decrypt(jsonString);
                }
                else
                {
                    return jsonString;
                }   
            }
            catch(Exception e)
            {
                Debug.Log(e);
                return "";
            }
        }

        /// <summary>
        /// Encrypt a string
        /// </summary>
        /// <param name="plaintext">String to encrypt</param>
        private string  _Encrypt(string plaintext)
        {
            byte[] bytes = this._UTFEncoder.GetBytes(plaintext);
            var ms = new MemoryStream();
            var cs = new CryptoStream(ms, _encryptionTransform, CryptoStreamMode.Write);
            
            cs.Write(bytes, 0, bytes.Length);
            // FlushFinalBlock pads and writes the last block; without it ms would be short of the
            // final cipher block.
            cs.FlushFinalBlock();

            // Rewinds the stream so the read starts at the first encrypted byte rather than at the
            // end.
            ms.Position = 0;
            byte[] encrypted = new byte[ms.Length];
            ms.Read(encrypted, 0, encrypted.Length);
                
            cs.Close();
            ms.Close();
            
            // Cipher bytes are turned into decimal digit text so the result can be written as a
            // plain text file.
            return this._BytesToString(encrypted);
        }
        
        /// <summary>
        /// Decrypt a string
        /// </summary>
        /// <param name="ciphertext">String to decrypt</param>
        private string _Decrypt(string ciphertext)
        {
            // Reverses _Encrypt: digit text back to bytes, run through the decryptor, then UTF-8
            // decoded.
            byte[] bytes = this._StringToBytes(ciphertext);
            var ms = new MemoryStream();
            var cs = new CryptoStream(ms, _decryptionTransform, CryptoStreamMode.Write);
            cs.Write(bytes, 0, bytes.Length);
            cs.FlushFinalBlock();

            ms.Position = 0;
            byte[] decrypted = new byte[ms.Length];
            ms.Read(decrypted, 0, decrypted.Length);

            cs.Close();
            ms.Close();
        
            return this._UTFEncoder.GetString(decrypted);
        }
        
        /// <summary>
        /// Serialise a byte array to a string
        /// </summary>
        private string _BytesToString(byte[] barray)
        {
            byte b;
            StringBuilder sb = new StringBuilder("");
            // Each byte becomes exactly three decimal digits, zero-padded: bytes {7, 42, 200} give
            // "007" + "042" + "200" = "007042200", so output length is always three times the
            // input length.
            for(int i = 0; i < barray.GetLength(0); i++)
            {
                b = (byte)barray.GetValue(i);
                if(b < 10)
                {
                    sb.Append("00");
                }
                else
                if(b < 100)
                {
                    sb.Append("0");
                }
                sb.Append(b.ToString());
            }
            return sb.ToString();
        }
        
        /// <summary>
        /// Convert recely generated string into byte array
        /// </summary>
        private byte[] _StringToBytes(string st)
        {
            byte b;
            // Relies on the three-digit layout from _BytesToString: a 9-character string yields 3
            // bytes, and "007042200" parses back to {7, 42, 200}.
            byte[] bytes = new byte[st.Length / 3];
            int i = 0;
            int j = 0;
            do
            {
                b = byte.Parse(st.Substring(i, 3));
                bytes[j++] = b;
                i +=3;
            }while(i < st.Length);
            return bytes;
        }
    }
}
