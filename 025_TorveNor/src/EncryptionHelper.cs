/*
 * Symmetric encryption turns a caller key into an algorithm key and IV according to Scheme.
 * Probabilistic derives a fresh key from the caller key, a random salt and a random IV, and
 * appends the IV and salt to the ciphertext. Deterministic uses the key unchanged with a fixed IV,
 * so equal inputs give equal output. The string methods only convert through the Encoding property
 * before calling the byte-array methods, so the same Encoding, Scheme and algorithm type must be
 * in force at decryption as at encryption. Validation-prefix helpers tell a right-key decryption
 * from a wrong one, and the RSA methods exchange keys as XML text made by GenerateRSAKey.
 */
using TorveNor.ServiceLayer;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace TorveNor { 
    /// <summary>
    /// This class contains methods for encrypting and decrypting data using symmetric
    /// key cryptography and hashing data.
    ///
    /// Properties:
    /// 	Encoding - Specifies how to convert the encrypted value to a string.
    ///
    /// Methods:
    /// 	DecryptString / EncryptString - Converts strings to/from arrays of bytes.
    /// 	DecryptByteArray / EncryptByteArray - Encrypts/Decrypts data using symmetric key cryptography.
    /// 	HashString - Performs a hash on a string.
    /// 	GenerateKey - Generates a random key
    ///
    /// </summary>
    /// <remarks>
    /// Example:
    /// 
    /// public void EncryptionExample(string message)
    /// {       
    ///     // Generate a key
    ///     EncryptionHelper ech = new EncryptionHelper();
    ///     byte[] key = ech.GenerateKey(SymetricalCryptographyTypes.Rijndael);
    ///
    ///     // Encrypt (probabilistically) the message using the generated key
    ///     byte[] encrypted = ech.EncryptString(key, message, SymetricalCryptographyTypes.Rijndael);
    ///     string encoding = System.Text.Encoding.Default.GetString(encrypted);
    ///
    ///     // Decrypt the message 
    /// 	ech.Scheme = EncryptionScheme.Probabilistic; // Probabilistic is the default value.
    ///     string decrypted = ech.DecryptString(key, encrypted, SymetricalCryptographyTypes.Rijndael);
    ///     encoding = Encoding.Default.GetString(encrypted);
    ///
    /// 	// Encrypt (deterministically) the message for storage in a DB where the IV and salt won't be persisted.
    /// 	ech.Scheme = EncryptionScheme.Deterministic; // Note that changing the Scheme property will change the behavior for encrypt and decrypt
    ///     byte[] encrypted = ech.EncryptString(key, message, SymetricalCryptographyTypes.Rijndael);
    ///     string encoding = System.Text.Encoding.Default.GetString(encrypted);
    /// }
    /// </remarks>
    public class EncryptionHelper
    {
        // RSA has the constraint that you can't encrypt a string longer than 117 characters 
        private const int RSA_MAX_BLOCKSIZE = 117;

        #region Symetrical Encryption
        /// <summary>
        /// Built-in key used only by the Default string methods; in Deterministic mode it goes
        /// straight into algo.Key, so its byte length has to be one the chosen algorithm accepts.
        /// </summary>
        private static byte[] DEFAULT_DECISIONS_KEY = System.Text.Encoding.UTF8.GetBytes("<default-encryption-key>");


        /// <summary>
        /// Converts strings, and RSA key XML, to bytes and back; the constructor sets it to
        /// Encoding.Default. Changing it between encryption and decryption yields different text or
        /// key XML that no longer parses.
        /// </summary>
        public System.Text.Encoding Encoding { get; set; }

        /// <summary>
        /// Probabilistic encryption uses an IV and a salt for encryption which results in a different encoding each time
        /// the the value is encrypted.  Deterministic encryption uses a static IV and ignores the salt which allows the encoding
        /// to remain the same.  This is useful for queryable encryption where the IV and salt won't be persisted anywhere.
        /// 
        /// Probabilistic encryption is the default behavior.
        /// </summary>
        public EncryptionScheme Scheme { get; set; }

        public EncryptionHelper(EncryptionScheme scheme = EncryptionScheme.Probabilistic)
        {
            Scheme = scheme;
            Encoding = System.Text.Encoding.Default;
        }

        public string DecryptString(byte[] key, byte[] value, SymetricalCryptographyTypes type)
        {
            return Encoding.GetString(DecryptByteArray(key, value, type));
        }

        /// <summary>
        /// Decrypts only what was encrypted under the built-in key with the same Scheme and
        /// algorithm type, such as output of DefaultEncryptString.
        /// </summary>
        public string DefaultDecryptString(byte[] value, SymetricalCryptographyTypes type)
        {
            return DecryptString(DEFAULT_DECISIONS_KEY, value, type);
        }

        public byte[] EncryptString(byte[] key, string value, SymetricalCryptographyTypes type)
        {
            // Encodes with the Encoding property before encrypting, so DecryptString must run
            // under the same Encoding to get the original text back.
            return EncryptByteArray(key, Encoding.GetBytes(value), type);
        }

        public byte[] DefaultEncryptString(string value,  SymetricalCryptographyTypes type)
        {
            return EncryptString(DEFAULT_DECISIONS_KEY, value, type);
        }

        /// <summary>
        /// Output layout: Probabilistic gives ciphertext, then IV, then salt; Deterministic gives
        /// ciphertext only. With Aes (16-byte IV, 256-bit default key, PKCS7 padding) a 5-byte
        /// value pads to one 16-byte block, so Probabilistic returns 16 + 16 + 32 = 64 bytes and
        /// Deterministic returns 16.
        /// </summary>
        public byte[] EncryptByteArray(byte[] key, byte[] value, SymetricalCryptographyTypes type) 
    	{
    		if (key == null)
    			throw new ArgumentNullException("key");

    		if (value == null)
    			throw new ArgumentNullException("value");

    		System.Security.Cryptography.SymmetricAlgorithm algo = CreateSymmetricAlgorithm(type);
    		byte[] salt = null;

    		if (Scheme == EncryptionScheme.Probabilistic)
    		{
    			// create a random salt
    			algo.GenerateIV();
    			// Salt and derived key are both KeySize/8 bytes at the algorithm's default size:
    			// 32 for Aes or Rijndael at 256 bits, 24 for TripleDES at 192.
    			int passLength = algo.KeySize / 8;
    			salt = GenerateRandomBytes(passLength);
    			// Here the caller key works only as a password for the derivation, so any length
    			// is accepted; the key actually set is always passLength bytes.
    			algo.Key = SaltPassword(key, salt, algo.IV, passLength);
    		}
    		else
    		{
    			// The IV length follows the block size, 8 bytes for DES, RC2 and TripleDES and 16
    			// for Aes, so only that many leading bytes of _IV are used. In this branch the key
    			// goes in unchanged, and algo.Key throws a CryptographicException if its length is
    			// not legal for the algorithm (16, 24 or 32 bytes for Aes).
    			byte[] iv = new byte[algo.IV.Length]; 

    			// always copy the IV so that we don't corrupt the IV in the original array
    			Array.Copy(_IV, iv, iv.Length);
    			algo.IV = iv;
                // Use the given key
                algo.Key = key;
    		}

    		// encrypt it
    		using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
    		{
    			// CreateEncryptor takes the Key and IV as they stand now, so both must be final
    			// before this line.
    			using (CryptoStream encStream = new CryptoStream(ms, algo.CreateEncryptor(), CryptoStreamMode.Write))
    			{
    				encStream.Write(value, 0, value.Length);
    				// Close flushes the final padded block into ms; reading ms before it would
    				// lose that block. MemoryStream.ToArray still works after the CryptoStream has
    				// closed the stream.
    				encStream.Close();
    				byte[] encryptedContent = ms.ToArray();
    				byte[] encrypted;

    				// if it is probabilistic append the IV and salt
    				if (Scheme == EncryptionScheme.Probabilistic)
    				{
    					// Room for ciphertext plus IV plus salt, matching the three copies that
    					// follow.
    					encrypted = new byte[encryptedContent.Length + algo.IV.Length + salt.Length];
    				}
    				else
    				{
    					encrypted = new byte[encryptedContent.Length];
    				}

    				// copy the encrypted value
    				encryptedContent.CopyTo(encrypted, 0);

    				// only append the IV and salt for probabilistic encryption
    				if (Scheme == EncryptionScheme.Probabilistic)
    				{

    					// it doesn't matter if the IV and salt are copied in that order, but then we would need a fixed length IV of course
    					System.Array.Copy(algo.IV, 0, encrypted, encryptedContent.Length, algo.IV.Length);

    					// Salt goes last, so DecryptByteArray finds it in the final passLength
    					// bytes and the IV just before it; changing this order breaks decryption
    					// of every stored value.
    					System.Array.Copy(salt, 0, encrypted, encryptedContent.Length + algo.IV.Length, salt.Length);
    				}

    				return encrypted;
    			}
    		}
    	}

        /// <summary>
        /// Reverses EncryptByteArray. In Probabilistic mode the value must be at least IV length
        /// plus passLength bytes (48 for Aes), or the slicing below throws before any decryption.
        /// </summary>
        public byte[] DecryptByteArray(byte[] key, byte[] value, SymetricalCryptographyTypes type)
        {
            if (key == null)
                throw new ArgumentNullException("key");

            if (value == null)
                throw new ArgumentNullException("value");

            System.Security.Cryptography.SymmetricAlgorithm algo = CreateSymmetricAlgorithm(type);
            // passLength comes from the algorithm's default key size, which is why the type must
            // match the one used to encrypt: it fixes how many salt bytes to strip.
            int passLength = algo.KeySize / 8;
            byte[] iv = new byte[algo.IV.Length];

            if (Scheme == EncryptionScheme.Probabilistic)
            {
                byte[] salt = new byte[passLength];

                // pull the IV and the salt off the end of the encrypted value
                Array.Copy(value, value.Length - (iv.Length + passLength), iv, 0, iv.Length);
                // With Aes and a 64-byte value, the IV is bytes 16 to 31 and the salt bytes 32 to
                // 63, leaving bytes 0 to 15 as ciphertext.
                Array.Copy(value, value.Length - (passLength), salt, 0, passLength);

                // set the IV for the decryption
                algo.IV = iv;

                // Incorporate the salt & IV in to the key derivation.
                algo.Key = SaltPassword(key, salt, iv, passLength);
            }
            else
            {

                // create a copy of the IV
                Array.Copy(_IV, iv, iv.Length);

                // set the IV for the decryption
                algo.IV = iv;

                // Just use the key as is.
                algo.Key = key;
            }


            using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
            {
                using (CryptoStream decStream = new CryptoStream(ms, algo.CreateDecryptor(), CryptoStreamMode.Write))
                {
                    if (Scheme == EncryptionScheme.Probabilistic)
                    {
                        // if this is probabilisitic encryption the value has the IV and Salt appended so we don't want to
                        // pass those in with the psuedoCipherText for decryption.
                        decStream.Write(value, 0, value.Length - (iv.Length + passLength));
                    }
                    else
                    {
                        // just pass the cipher text for deterministic encryption 
                        decStream.Write(value, 0, value.Length);
                    }

                    // Close performs the final block and padding check; a wrong key or damaged
                    // input usually fails here with a CryptographicException, which
                    // IsEncryptedByteArrayValidForKey relies on.
                    decStream.Close();
                    return ms.ToArray();
                }
            }
        }

        #region Encrypted data validation
        /// <summary>
        /// Known bytes put in front of the plain data before it is encrypted, so a decryption can
        /// be told correct (the prefix comes back) from one made with the wrong key.
        /// </summary>
        public static readonly byte[] ENCRYPTED_DATA_VALIDATION_PREFIX = System.Text.Encoding.ASCII.GetBytes("<DVP>");

        /// <summary>
        /// True once the one-time upgrade has put the validation prefix on all encrypted data.
        /// </summary>
        public static bool EncryptedDataHasBeenUpgraded()
        {
            // The flag comes from the key-rotation flow code; nothing in this class sets it.
            return TorveNor.Data.ORMapper.Encryption.EncryptionKeyRotationFlowSteps.EncryptedDataPrefixExists();
        }

        /// <summary>
        /// True when the decrypted bytes start with the validation prefix.
        /// </summary>
        public static bool IsByteArrayValid(byte[] decryptedValue)
        {
            // Arrays shorter than the prefix return false before the loop, so the index never runs
            // past the end of decryptedValue.
            if (decryptedValue == null || decryptedValue.Length < ENCRYPTED_DATA_VALIDATION_PREFIX.Length)
                return false;
            for (int i = 0; i < ENCRYPTED_DATA_VALIDATION_PREFIX.Length; i++)
            {
                if (decryptedValue[i] != ENCRYPTED_DATA_VALIDATION_PREFIX[i])
                    return false;
            }
            return true;
        }

        public static byte[] AddValidationPrefix(byte[] value)
        {
            // Result is the prefix followed by value; apply it to plain data before encrypting so
            // IsByteArrayValid can check the decrypted bytes.
            byte[] prefixed = new byte[ENCRYPTED_DATA_VALIDATION_PREFIX.Length + value.Length];
            Array.Copy(ENCRYPTED_DATA_VALIDATION_PREFIX, prefixed, ENCRYPTED_DATA_VALIDATION_PREFIX.Length);
            Array.Copy(value, 0, prefixed, ENCRYPTED_DATA_VALIDATION_PREFIX.Length, value.Length);
            return prefixed;
        }

        /// <summary>
        /// Removes the validation prefix; bytes without it are returned as they are.
        /// </summary>
        public static byte[] RemoveValidationPrefix(byte[] decryptedValue)
        {
            // Input without the prefix comes back as the same array instance, not a copy, so the
            // result alone does not show whether anything was removed.
            if (!IsByteArrayValid(decryptedValue))
                return decryptedValue;
            byte[] value = new byte[decryptedValue.Length - ENCRYPTED_DATA_VALIDATION_PREFIX.Length];
            Array.Copy(decryptedValue, ENCRYPTED_DATA_VALIDATION_PREFIX.Length, value, 0, value.Length);
            return value;
        }

        /// <summary>
        /// True when the value decrypts with the key to data carrying the validation prefix. A
        /// null or empty value holds nothing to check and counts as valid.
        /// </summary>
        public bool IsEncryptedByteArrayValidForKey(byte[] key, byte[] encryptedValue, SymetricalCryptographyTypes type)
        {
            if (encryptedValue == null || encryptedValue.Length == 0)
                return true;
            // A wrong key usually fails the padding check with a CryptographicException; when
            // wrong-key output happens to pass padding, the prefix test still returns false. Other
            // exceptions, such as one from a value too short to hold the IV and salt, are not
            // caught.
            try
            {
                return IsByteArrayValid(DecryptByteArray(key, encryptedValue, type));
            }
            catch (CryptographicException)
            {
                return false;
            }
        }
        #endregion

        /// <summary>
        /// Two lowercase hex digits per byte: {0xAB, 0x01} gives "ab01", and an empty array gives
        /// an empty string.
        /// </summary>
        public static string ToHexString(byte[] value)
        {
            StringBuilder outStringBuilder = new StringBuilder(value.Length * 2);
            foreach (byte b in value)
                outStringBuilder.AppendFormat("{0:x2}", b);
            return outStringBuilder.ToString();
        }

        /// <summary>
        /// Inverse of ToHexString, and either letter case parses: "ab01" gives {171, 1}. An
        /// odd-length string throws at the last Substring.
        /// </summary>
        public static byte[] FromHexString(string value)
        {
            int numChars = value.Length;
            byte[] bytes = new byte[numChars / 2];
            for (int i = 0; i < numChars; i += 2)
                bytes[i / 2] = Convert.ToByte(value.Substring(i, 2), 16);
            return bytes;
        }
        #endregion

        #region Asymetrical Encryption
        // RSA has a limit to the size of the string you can encrypt.


        /// <summary>
        /// Decrypts an asymetrically encrypted byte array to a string.
        /// </summary>
        /// <param name="publickey">The public key (not used).</param>
        /// <param name="privateKey">The private key used to decrypt the value.</param>
        /// <param name="value">The encrypted string as a byte aray.</param>
        /// <param name="type">The type of encryption used.</param>
        /// <returns>The decrypted string.</returns>
        public string DecryptString(byte[] publickey, byte[] privateKey, byte[] value, AsymetricalCryptographyTypes type)
        {
            // publickey is passed along, but DecryptByteArray never reads it.
            return Encoding.GetString(DecryptByteArray(publickey, privateKey, value, type));
        }
        /// <summary>
        /// Asymetrically encrypts a strings to a byte array using a supplied key.
        /// </summary>
        /// <param name="key">The encryption key.</param>
        /// <param name="value">The string to encrypt, currently limited to 117 characters.</param>
        /// <param name="type">The AsymetricalCryptographyType to use, not used.</param>
        /// <returns>The encrypted string as a byte array.</returns>
        public byte[] EncryptString(byte[] key, string value, AsymetricalCryptographyTypes type)
        {
            // The 117 limit is checked on the encoded bytes, so under UTF-8 each multi-byte
            // character uses up more than one of them.
            return EncryptByteArray(key, Encoding.GetBytes(value), type);            
        }
        /// <summary>
        /// Asymetrically encrypts a byte array with a supplied key.
        /// </summary>
        /// <param name="key">The encryption key.</param>
        /// <param name="value">The byte array to encrypt, currently limited to 117 characters.</param>
        /// <param name="type">Encryption Type, not used.</param>
        /// <returns>The encrypted byte array.</returns>
        public byte[] EncryptByteArray(byte[] key, byte[] value, AsymetricalCryptographyTypes type)
        {

            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }
            // 117 is 128 minus the 11 bytes of PKCS#1 v1.5 padding for a 1024-bit key, the default
            // size of keys from GenerateRSAKey; the limit is applied whatever the key size.
            if (value.Length > RSA_MAX_BLOCKSIZE)
            {
                throw new ArgumentOutOfRangeException("Encryption value exceeded the maximum RSA block size (" + RSA_MAX_BLOCKSIZE.ToString() + ")");
            }
            RSACryptoServiceProvider provider = new RSACryptoServiceProvider();
            try
            {
                // key must be XML text as GenerateRSAKey writes it, decoded with the same
                // Encoding; the public-only XML is enough to encrypt.
                provider.FromXmlString(Encoding.GetString(key));
                // false selects PKCS#1 v1.5 padding rather than OAEP, and DecryptByteArray uses
                // the same setting.
                return provider.Encrypt(value, false);
            }
            finally
            {
                // Runs even when parsing or encryption throws, so the provider's resources are
                // released on every path.
                provider.Clear();
            }
        }


        /// <summary>
        /// Only privateKey is read, and it must be the full XML with private parameters;
        /// public-only XML cannot decrypt.
        /// </summary>
        public byte[] DecryptByteArray(byte[] publickey, byte[] privateKey, byte[] value, AsymetricalCryptographyTypes type)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            if (privateKey == null)
            {
                throw new ArgumentNullException("privateKey");
            }
            RSACryptoServiceProvider provider = new RSACryptoServiceProvider();
            try
            {
                provider.FromXmlString(Encoding.GetString(privateKey));
                return provider.Decrypt(value, false);
            }
            finally
            {
                provider.Clear();
            }
        }

        /// <summary>
        /// Output length follows the algorithm: 16 bytes for MD5, 20 for SHA1, 32 for SHA256, 48
        /// for SHA384, 64 for SHA512. The text is encoded with the Encoding property first, so the
        /// same string hashes differently under another Encoding.
        /// </summary>
        public byte[] HashString(string value, HashCryptographyTypes type)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            HashAlgorithm hasher = null;
            switch (type)
            {
                case HashCryptographyTypes.MD5:
                    hasher = new MD5CryptoServiceProvider();
                    break;
                case HashCryptographyTypes.SHA1:
                    hasher = new SHA1CryptoServiceProvider();
                    break;
                case HashCryptographyTypes.SHA256:
                    hasher = new SHA256Managed();
                    break;
                case HashCryptographyTypes.SHA384:
                    hasher = new SHA384Managed();
                    break;
                case HashCryptographyTypes.SHA512:
                    hasher = new SHA512Managed();
                    break;
            }

            return hasher.ComputeHash(Encoding.GetBytes(value));
        }

        public static byte[] HMACSHA256Sign(string key, string message)
        {
            byte[] keyByte = System.Text.Encoding.UTF8.GetBytes(message);
            byte[] messageBytes = System.Text.Encoding.UTF8.GetBytes(key);

            HMACSHA256 hmac = new HMACSHA256(messageBytes);
            return hmac.ComputeHash(keyByte);
        }

        public static byte[] HMACSHA512Sign(string key, string message)
        {
            byte[] keyByte = System.Text.Encoding.UTF8.GetBytes(message);
            byte[] messageBytes = System.Text.Encoding.UTF8.GetBytes(key);

            HMACSHA512 hmac = new HMACSHA512(messageBytes);
            return hmac.ComputeHash(keyByte);
        }
        #endregion

        /// <summary>
        ///  Creates a random key for the specified encryption type.
        /// </summary>
        ///  <param name="type">The type of encryption that the key will be used for</param>
        public byte[] GenerateKey(SymetricalCryptographyTypes type)
        {
            // The key has the algorithm's default KeySize, e.g. 32 bytes for Aes, so it is also a
            // legal size for Deterministic mode, where the key is used unchanged.
            System.Security.Cryptography.SymmetricAlgorithm algo = CreateSymmetricAlgorithm(type);
            algo.GenerateKey();
            return algo.Key;
        }

        public EncryptionKeyPair GenerateRSAKey()
        {
            // A new provider holds a freshly generated key pair; ToXmlString(false) writes only
            // the public parameters, ToXmlString(true) adds the private ones, and both are stored
            // through Encoding so the RSA methods can decode them again.
            RSACryptoServiceProvider provider = new RSACryptoServiceProvider();
            EncryptionKeyPair keyPair = new EncryptionKeyPair();
            keyPair.PublicKey = Encoding.GetBytes(provider.ToXmlString(false));
            keyPair.PrivateKey = Encoding.GetBytes(provider.ToXmlString(true));
            return keyPair;
        }


        private static byte[] SaltPassword(byte[] password, byte[] salt, byte[] IV, int passLength)
        {
            // PBKDF1 uses an 8 byte IV (initialization vector)
            byte[] ivLimited = new byte[8];
            // Only the first 8 IV bytes are passed on, so a 16-byte Aes IV contributes bytes 0 to
            // 7.
            Array.Copy(IV, ivLimited, ivLimited.Length);

            PasswordDeriveBytes pdb = new PasswordDeriveBytes(password, salt);


            // TripleDes always uses a 192 bit key. CryptDeriveKey needs the Windows CryptoAPI;
            // elsewhere the key is derived the way its documentation gives for a key longer than
            // the hash.
            byte[] saltedPassword = OperatingSystem.IsWindows() ? pdb.CryptDeriveKey("TripleDES", "SHA1", 192, ivLimited) : DeriveKeyFromHash(password);


            // Always returns exactly passLength bytes: longer material is cut, and shorter
            // material, e.g. 24 bytes against a 32-byte Aes key, fills the front while the
            // remaining bytes stay zero.
            byte[] salted = new byte[passLength];
            if (saltedPassword.Length < passLength)
                Array.Copy(saltedPassword, salted, saltedPassword.Length);
            else
                Array.Copy(saltedPassword, salted, passLength);


            return salted;
        }

        /// <summary>
        /// The SHA-1 hash of the password XORed into 64 bytes of 0x36, hashed, followed by the same
        /// with 0x5C: 40 bytes, of which the caller takes what the key needs.
        /// </summary>
        private static byte[] DeriveKeyFromHash(byte[] password)
        {
            byte[] hash = SHA1.HashData(password);
            byte[] inner = new byte[64];
            byte[] outer = new byte[64];
            for (int i = 0; i < 64; i++)
            {
                // A SHA-1 hash is 20 bytes, so positions 20 to 63 use 0 and keep the plain 0x36 or
                // 0x5C.
                byte h = i < hash.Length ? hash[i] : (byte)0;
                inner[i] = (byte)(0x36 ^ h);
                outer[i] = (byte)(0x5C ^ h);
            }
            // The first 20 bytes come from the inner hash and the last 20 from the outer; for Aes,
            // SaltPassword keeps the first 32.
            byte[] derived = new byte[40];
            SHA1.HashData(inner).CopyTo(derived, 0);
            SHA1.HashData(outer).CopyTo(derived, 20);
            return derived;
        }

        /// <summary>
        /// Fills count bytes from the cryptographic random generator; in this class it supplies the
        /// Probabilistic salt.
        /// </summary>
        private static byte[] GenerateRandomBytes(int count)
        {
            byte[] random = new byte[count];
            RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider();
            rng.GetBytes(random);
            return random;
        }

        /// <summary>
        /// Each call returns a new instance with the algorithm's default key and block sizes, which
        /// set passLength and the IV length in the methods above. A type outside these five cases
        /// returns null.
        /// </summary>
        internal static SymmetricAlgorithm CreateSymmetricAlgorithm(SymetricalCryptographyTypes type)
        {
            System.Security.Cryptography.SymmetricAlgorithm algo = null;

            switch (type)
            {
                case SymetricalCryptographyTypes.DES:
                    LogConstants.SYSTEM.WarnFilteredForDuplicates("Using DES encryption is not recommended.  AES is suggested in support of open internet standards.");
                    algo = DES.Create();
                    break;
                case SymetricalCryptographyTypes.RC2:
                    LogConstants.SYSTEM.WarnFilteredForDuplicates("Using RC2 encryption is not recommended.  AES is suggested in support of open internet standards.");
                    algo = RC2.Create();
                    break;
                case SymetricalCryptographyTypes.Rijndael:
                    algo = Rijndael.Create();
                    break;
                case SymetricalCryptographyTypes.TripleDES:
                    LogConstants.SYSTEM.WarnFilteredForDuplicates("Using DES encryption is not recommended.  AES is suggested in support of open internet standards.");
                    algo = TripleDES.Create();
                    break;
                case SymetricalCryptographyTypes.Aes:
                    algo = Aes.Create();
                    break;
            }

            return algo;
        }

        /// <summary>
        /// Decimal byte values joined by commas, with no spaces: {1, 20, 255} gives "1,20,255", and
        /// null or empty gives an empty string.
        /// </summary>
        public static string BytesArray2String(byte[] bytes)
        {
            if (bytes == null || bytes.Length == 0)
                return string.Empty;

            StringBuilder sb = new StringBuilder();

            sb.Append(bytes[0].ToString());

            for (int i = 1; i < bytes.Length; i++)
            {
                sb.Append(",");
                sb.Append(bytes[i].ToString());
            }

            return sb.ToString();
        }

        #region Static IV
        /// <summary>
        /// Fixed table for Deterministic mode; each call copies only its leading IV-length bytes.
        /// Changing these bytes would make existing Deterministic ciphertext undecryptable and stop
        /// equal plaintexts from matching stored encrypted values.
        /// </summary>
        private static byte[] _IV = new byte[]
        {
            59, 230, 84, 195, 129, 194, 52, 9, 83, 204, 242, 29, 140, 129, 107, 235, 234, 139, 123, 130, 33, 239, 155, 
            221, 174, 36, 130, 73, 116, 218, 37, 74, 150, 6, 177, 139, 132, 57, 79, 205, 219, 80, 171, 199, 209, 154, 
            136, 27, 205, 4, 123, 208, 7, 83, 196, 65, 78, 171, 27, 163, 162, 175, 234, 168, 229, 147, 212, 244, 83, 
            35, 89, 30, 126, 133, 203, 34, 71, 78, 150, 36, 243, 15, 129, 96, 211, 78, 26, 172, 217, 67, 126, 129, 33, 
            62, 89, 95, 224, 191, 3, 191, 17, 25, 30, 143, 83, 6, 186, 251, 246, 251, 46, 212, 50, 28, 1, 177, 119, 
            67, 79, 61, 0, 103, 157, 62, 173, 58, 44, 25, 162, 107, 100, 40, 149, 48, 24, 254, 252, 99, 86, 90, 66, 
            221, 49, 54, 234, 230, 135, 14, 117, 82, 53, 159, 141, 36, 177, 175, 130, 141, 147, 134, 254, 166, 108, 
            27, 221, 35, 250, 22, 16, 41, 150, 33, 149, 210, 102, 63, 150, 233, 56, 185, 160, 148, 203, 58, 7, 68, 
            62, 174, 182, 18, 127, 255, 251, 19, 99, 170, 165, 149, 80, 229, 121, 196, 6, 121, 158, 25, 67, 72, 253, 
            44, 209, 53, 154, 183, 131, 93, 194, 23, 233, 89, 51, 155, 113, 149, 150, 70, 41, 107, 226, 239, 57, 91, 15, 
            177, 249, 120, 173, 131, 59, 107, 129, 205, 6, 142, 15, 30, 129, 149, 3, 34, 155, 198, 96, 253, 85, 194, 
            142, 237, 184, 114, 178, 94, 18, 214, 66, 142, 198, 225, 176, 49, 222, 10, 149, 86, 197, 136, 238, 97, 123, 
            196, 37, 13, 34, 112, 104, 23, 255, 17, 174, 251, 185, 152, 205, 216, 73, 99, 187, 204, 65, 21, 115, 120, 
            128, 53, 60, 14, 184, 71, 42, 193, 247, 29, 246, 108, 81, 172, 229, 60, 168, 232, 179, 237, 155, 42, 68, 18, 
            105, 214, 72, 7, 245, 249, 143, 241, 193, 143, 109, 178, 160, 205, 186, 29, 48, 37, 162, 57, 129, 43, 76, 
            80, 245, 41, 52, 76, 26, 167, 243, 129, 155, 69, 149, 0, 147, 206, 47, 27, 92, 227, 170, 142, 86, 57, 222, 
            221, 150, 17, 233, 73, 250, 203, 185, 109, 248, 72, 13, 163, 8, 91, 88, 1, 173, 74, 254, 153, 99, 16, 157, 
            239, 184, 201, 80, 108, 72, 194, 51, 12, 217, 208, 65, 63, 48, 113, 144, 97, 245, 201, 57, 73, 5, 25, 126, 38, 
            79, 70, 47, 45, 161, 255, 192, 59, 229, 123, 114, 99, 144, 25, 174, 213, 253, 15, 27, 6, 146, 91, 238, 157, 148, 
            58, 21, 111, 63, 108, 228, 253, 128, 47, 81, 179, 180, 32, 116, 29, 42, 170, 40, 166, 155, 227, 30, 36, 79, 114, 
            230, 35, 5, 179, 199, 74, 92, 100, 235, 191, 155, 26, 251, 106, 222, 5, 78, 57, 209, 145, 58, 105, 139, 76, 120, 
            120, 221, 198, 88, 203, 114, 89, 75, 11, 138, 102, 148, 15, 34, 216
        };
        #endregion
    }

    /// <summary>
    /// Stores a generated public private key pair.
    /// </summary>
    [Serializable]
    public class EncryptionKeyPair
    {
        /// <summary>
        /// GenerateRSAKey fills both keys with RSA key XML encoded through the helper's Encoding.
        /// </summary>
        private byte[] publicKey;
        /// <summary>
        /// Gets or sets the public key.
        /// </summary>
        public byte[] PublicKey
        {
            get { return publicKey; }
            set { publicKey = value; }
        }

        private byte[] _privateKey;
        /// <summary>
        /// Gets or sets the private key.
        /// </summary>
        public byte[] PrivateKey
        {
            get { return _privateKey; }
            set { _privateKey = value; }
        }
    }
}
