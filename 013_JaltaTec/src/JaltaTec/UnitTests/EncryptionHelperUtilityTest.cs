/*
 * Tests EncryptionHelper's DES, RC2, Rijndael, TripleDES and RSA string encryption, its hashing
 * and its byte-to-string conversion. Init builds one helper with UTF-8 encoding, a key, a fixed
 * plaintext, a ciphertext for each symmetric algorithm and a fresh RSA key pair. It stores them in
 * fields that the test methods read and some overwrite. Positive tests check that output is
 * non-empty or that decryption returns the plaintext. Negative tests pass null or empty inputs
 * inside try/catch and check only the text of the exception message. The shared fields hold their
 * starting values only when Init runs before each test.
 */
using System;
using TorveNor;
using TorveNor.Utilities.FrameworkUnitTests;
using System.Security.Cryptography;
using System.Text;

namespace JaltaTec.UnitTests
{
    public class EncryptionHelperUtilityTest : IUnitTest
    {
        /// <summary>
        /// Shared helper whose Encoding, set in Init, turns both the symmetric key string and the
        /// RSA XML into key bytes.
        /// </summary>
        private EncryptionHelper encryptionHelper;
        private string key;
        /// <summary>
        /// UTF-8 bytes of key, 23 bytes for the 23-character string; the RSA tests replace it with
        /// the bytes of the RSA XML.
        /// </summary>
        private byte[] byteKey;
        private string textBeforeEncript;
        /// <summary>
        /// Holds the result of whichever encrypt test ran last; each test checks it only in its own
        /// assertion.
        /// </summary>
        private byte[] byteAfterEncript;
        private string textAfterDecript;
        /// <summary>
        /// These four ciphertexts of "Test" are made in Init, one per symmetric algorithm, and each
        /// is read by the decrypt test for that algorithm.
        /// </summary>
        private byte[] byteBeforeDecriptDES;
        private byte[] byteBeforeDecriptRC2;
        private byte[] byteBeforeDecriptRijndael;
        private byte[] byteBeforeDecriptTripleDES;
        /// <summary>
        /// Not filled by Init, only inside the RSA tests.
        /// </summary>
        private byte[] byteBeforeDecriptRSA;
        private RSACryptoServiceProvider rsa;
        /// <summary>
        /// Output of rsa.ToXmlString(true), which includes the private parameters, so the same text
        /// can be used for both encryption and decryption.
        /// </summary>
        private string strXMLRSAKey;
        private byte[] hashBytes;
        private string hashString;
        /// <summary>
        /// Always null; the null-input hash test passes it to HashString.
        /// </summary>
        private readonly string nullHashString = null;
        /// <summary>
        /// Rebuilds every shared field, so state a test leaves behind, such as the byteKey replaced
        /// by the RSA tests, is reset only if this runs before the next test.
        /// </summary>
        [UnitTestSetupMethod]
        public void Init()
        {
            encryptionHelper = new EncryptionHelper(EncryptionScheme.Probabilistic);
            // Set before the key bytes are computed, because those bytes are encoded through this
            // property.
            encryptionHelper.Encoding = Encoding.UTF8; 
            textBeforeEncript = "Test";
            key = "AssymetricEncryptionkey";
            byteKey = encryptionHelper.Encoding.GetBytes(key);
            // The ciphertexts come from the same helper and key that the decrypt tests use, so a
            // decrypt test passes only if encryption and decryption agree.
            byteBeforeDecriptDES = encryptionHelper.EncryptString(byteKey, textBeforeEncript, SymetricalCryptographyTypes.DES);
            byteBeforeDecriptRC2 = encryptionHelper.EncryptString(byteKey, textBeforeEncript, SymetricalCryptographyTypes.RC2);
            byteBeforeDecriptRijndael = encryptionHelper.EncryptString(byteKey, textBeforeEncript, SymetricalCryptographyTypes.Rijndael);
            byteBeforeDecriptTripleDES = encryptionHelper.EncryptString(byteKey, textBeforeEncript, SymetricalCryptographyTypes.TripleDES);
            // A new key pair is made on each Init, so an RSA ciphertext from one run cannot be
            // decrypted in another.
            rsa = new RSACryptoServiceProvider();
            strXMLRSAKey = rsa.ToXmlString(true);
            hashString = "hash";
        }

     
        public void TestEncryptStringForValidKeyEmptyStringDES()
        {
            // Even an empty plaintext must give a non-empty ciphertext.
            byteAfterEncript = encryptionHelper.EncryptString(byteKey, "", SymetricalCryptographyTypes.DES);
            FrameworkUnitTestAssertion.AssertNotEmpty(byteAfterEncript, "Fail. Encryption for vaid key and empty string failed, received empty.");
        }

      
        public void TestEncryptStringForValidKeyValidStringDES()
        {
            byteAfterEncript = encryptionHelper.EncryptString(byteKey, textBeforeEncript, SymetricalCryptographyTypes.DES);
            FrameworkUnitTestAssertion.AssertNotEmpty(byteAfterEncript, "Fail. Encryption for vaid key and string {0} failed, received empty Array.", textBeforeEncript);
        }

      
        public void TestEncryptStringForNullKeyEmptyStringDES()
        {
            try
            {
                // Null key; only the exception text is checked, against the wording .NET uses for
                // ArgumentNullException.
                byteAfterEncript = encryptionHelper.EncryptString(null, "", SymetricalCryptographyTypes.DES);
            }
            catch (Exception e)
            {
                FrameworkUnitTestAssertion.Assert(e.Message.Contains("Value cannot be null."), "Fail. Expectd exception is 'Value cannot be null' Received {0}", e.Message);
            }
        }

        
        public void TestEncryptStringForNullKeyValidStringDES()
        {
            try
            {
                byteAfterEncript = encryptionHelper.EncryptString(null, textBeforeEncript, SymetricalCryptographyTypes.DES);
            }
            catch (Exception e)
            {
                FrameworkUnitTestAssertion.Assert(e.Message.Contains("Value cannot be null"), "Fail. Expectd exception is 'Value cannot be null' Received {0}", e.Message);
            }
        }

        
        public void TestEncryptStringForValidKeyNullStringDES()
        {
            try
            {
                // Null plaintext with a valid key; the expected message differs from the one for
                // the null-key cases.
                byteAfterEncript = encryptionHelper.EncryptString(byteKey, null, SymetricalCryptographyTypes.DES);
            }
            catch (Exception e)
            {
                FrameworkUnitTestAssertion.Assert(e.Message.Contains("String reference not set to an instance of a String"), "Fail. Expectd exception is 'String reference not set to an instance of a String' Received {0}", e.Message);
            }
        }

        
        public void TestEncryptStringForNullKeyNullStringDES()
        {
            try
            {
                // Both inputs are null, yet the test expects the null-text message, so it relies
                // on the text being rejected before the key.
                byteAfterEncript = encryptionHelper.EncryptString(null, null, SymetricalCryptographyTypes.DES);
            }
            catch (Exception e)
            {
                FrameworkUnitTestAssertion.Assert(e.Message.Contains("String reference not set to an instance of a String"), "Fail. Expectd exception is 'String reference not set to an instance of a String' Received {0}", e.Message);
            }
        }

        
        public void TestEncryptStringForValidKeyValidStringRSA()
        {
            // Replaces the shared byteKey with the UTF-8 bytes of the RSA XML; any symmetric test
            // that uses byteKey afterwards needs Init to restore it.
            byteKey = encryptionHelper.Encoding.GetBytes(strXMLRSAKey);
            // The same EncryptString name takes the RSA path here, chosen by the
            // AsymetricalCryptographyTypes argument.
            byteAfterEncript = encryptionHelper.EncryptString(byteKey, textBeforeEncript, AsymetricalCryptographyTypes.RSA);
            FrameworkUnitTestAssertion.AssertNotEmpty(byteAfterEncript, "Fail. Encryption for vaid keys, string {0} and AsymetricalCryptographyTypes.RSA failed, received empty Array.", textBeforeEncript);
        }

        
        public void TestEncryptStringForValidKeyEmptyStringRSA()
        {
            byteKey = encryptionHelper.Encoding.GetBytes(strXMLRSAKey);
            // An empty plaintext under RSA must still give a non-empty result.
            byteAfterEncript = encryptionHelper.EncryptString(byteKey, "", AsymetricalCryptographyTypes.RSA);
            FrameworkUnitTestAssertion.AssertNotEmpty(byteAfterEncript, "Fail. Encryption for vaid keys,empty string and AsymetricalCryptographyTypes.RSA failed, received empty Array.");
        }

        
        public void TestEncryptStringForInvalidKeyValidByteArrayRSA()
        {
            try
            {
                // Passes a zero-length key array in place of the XML key bytes; the accepted
                // message says the XML could not be read.
                byte[] empty = encryptionHelper.Encoding.GetBytes("");
                byteBeforeDecriptRSA = encryptionHelper.EncryptString(empty, textBeforeEncript, AsymetricalCryptographyTypes.RSA);
            }
            catch (Exception e)
            {
                FrameworkUnitTestAssertion.Assert(e.Message.Contains("The provided XML could not be read."), "Fail. Expectd exception is 'Invalid syntax on line 1' Received {0}", e.Message);
            }
        }

        
        public void TestEncryptStringForValidKeyNullStringRSA()
        {
            try
            {
                // The key is encoded inside the try, so an exception from that step also goes
                // through the message check.
                byteKey = encryptionHelper.Encoding.GetBytes(strXMLRSAKey);
                byteAfterEncript = encryptionHelper.EncryptString(byteKey, null, AsymetricalCryptographyTypes.RSA);
            }
            catch (Exception e)
            {
                FrameworkUnitTestAssertion.Assert(e.Message.Contains("String reference not set to an instance of a String"), "Fail. Expectd exception is 'String reference not set to an instance of a String' Received {0}", e.Message);
            }
        }
        
        public void TestEncryptStringForValidKeyValidStringRC2()
        {
            // Uses byteKey as Init left it.
            byteAfterEncript = encryptionHelper.EncryptString(byteKey, textBeforeEncript, SymetricalCryptographyTypes.RC2);
            FrameworkUnitTestAssertion.AssertNotEmpty(byteAfterEncript, "Fail. Encryption for vaid keys,string {0} and SymetricalCryptographyTypes.RC2 failed, received empty Array.", textBeforeEncript);
        }

        
        public void TestEncryptStringForValidKeyValidStringRijndael()
        {
            byteAfterEncript = encryptionHelper.EncryptString(byteKey, textBeforeEncript, SymetricalCryptographyTypes.Rijndael);
            FrameworkUnitTestAssertion.AssertNotEmpty(byteAfterEncript, "Fail. Encryption for vaid keys,string {0} and SymetricalCryptographyTypes.Rijndael failed, received empty Array.", textBeforeEncript);
        }

        
        public void TestEncryptStringForValidKeyValidStringTripleDES()
        {
            byteAfterEncript = encryptionHelper.EncryptString(byteKey, textBeforeEncript, SymetricalCryptographyTypes.TripleDES);
            FrameworkUnitTestAssertion.AssertNotEmpty(byteAfterEncript, "Fail. Encryption for vaid keys,string {0} and SymetricalCryptographyTypes.TripleDES failed, received empty Array.", textBeforeEncript);
        }

        
        public void TestDecryptStringForValidKeyValidByteArrayDES()
        {
            // Round trip: decrypts the ciphertext made in Init with the same key and expects the
            // original "Test".
            textAfterDecript = encryptionHelper.DecryptString(byteKey, byteBeforeDecriptDES, SymetricalCryptographyTypes.DES);
            FrameworkUnitTestAssertion.Assert(textBeforeEncript == textAfterDecript, "Fail. Failed to encript using SymetricalCryptographyTypes.DES, TextBeforeEncript {0} is same as TextAfterDecript: [1]", textBeforeEncript, textAfterDecript);
        }

        
        public void TestDecryptStringForNullKeyValidByteArrayDES()
        {
            try
            {
                // Null key on decryption must raise a message about a null value.
                textAfterDecript = encryptionHelper.DecryptString(null, byteBeforeDecriptDES, SymetricalCryptographyTypes.DES);
            }
            catch (Exception e)
            {
                FrameworkUnitTestAssertion.Assert(e.Message.Contains("Value cannot be null"), "Fail. Expectd exception is 'Value cannot be null' Received {0}", e.Message);
            }
        }

        
        public void TestDecryptStringForValidKeyNullByteArrayDES()
        {
            try
            {
                // A null ciphertext is expected to give the same null-value message as a null key.
                textAfterDecript = encryptionHelper.DecryptString(byteKey, null, SymetricalCryptographyTypes.DES);
            }
            catch (Exception e)
            {
                FrameworkUnitTestAssertion.Assert(e.Message.Contains("Value cannot be null"), "Fail. Expectd exception is 'Value cannot be null' Received {0}", e.Message);
            }
        }

        
        public void TestDecryptStringForNullKeyNullByteArrayDES()
        {
            try
            {
                textAfterDecript = encryptionHelper.DecryptString(null, null, SymetricalCryptographyTypes.DES);
            }
            catch (Exception e)
            {
                FrameworkUnitTestAssertion.Assert(e.Message.Contains("Value cannot be null"), "Fail. Expectd exception is 'Value cannot be null' Received {0}", e.Message);
            }
        }

        
        public void TestDecryptStringForValidKeysValidByteArrayRSA()
        {
            // Both key arrays come from the same XML, which carries the full key pair, so each
            // argument holds the private parameters whatever its role in DecryptString.
            byte[] key = encryptionHelper.Encoding.GetBytes(strXMLRSAKey);
            byte[] key2 = encryptionHelper.Encoding.GetBytes(strXMLRSAKey);
            // Encrypts inside the test rather than in Init, then passes both keys to the
            // four-argument DecryptString overload.
            byteBeforeDecriptRSA = encryptionHelper.EncryptString(key, textBeforeEncript, AsymetricalCryptographyTypes.RSA);
            textAfterDecript = encryptionHelper.DecryptString(key, key2, byteBeforeDecriptRSA, AsymetricalCryptographyTypes.RSA);
            FrameworkUnitTestAssertion.Assert(textAfterDecript == textBeforeEncript, "Fail. Decription of valid string using valid key and AsymetricalCryptographyTypes.RSA Failed TextBeforeEncript {0} =TextAfterDecript {1}", textBeforeEncript, textAfterDecript);
        }

        
        public void TestDecryptStringForNullKeysNullByteArrayRSA()
        {
            try
            {
                // All three arrays are null for the four-argument RSA overload.
                textAfterDecript = encryptionHelper.DecryptString(null, null, null, AsymetricalCryptographyTypes.RSA);
            }
            catch (Exception e)
            {
                FrameworkUnitTestAssertion.Assert(e.Message.Contains("Value cannot be null"), "Fail. Expectd exception is 'Value cannot be null' Received {0}", e.Message);
            }
        }

        
        public void TestDecryptStringForValidKeyValidStringRC2()
        {
            // Round trip for the RC2 ciphertext made in Init with the same byteKey.
            textAfterDecript = encryptionHelper.DecryptString(byteKey, byteBeforeDecriptRC2, SymetricalCryptographyTypes.RC2);
            FrameworkUnitTestAssertion.Assert(textAfterDecript == textBeforeEncript, "Fail. Decription of valid string using valid key and SymetricalCryptographyTypes.RC2 Failed TextBeforeEncript {0} =TextAfterDecript {1}", textBeforeEncript, textAfterDecript);
        }

        
        public void TestDecryptStringForValidKeyValidStringRijndael()
        {
            textAfterDecript = encryptionHelper.DecryptString(byteKey, byteBeforeDecriptRijndael, SymetricalCryptographyTypes.Rijndael);
            FrameworkUnitTestAssertion.Assert(textAfterDecript == textBeforeEncript, "Fail. Decription of valid string using valid key and SymetricalCryptographyTypes.Rijndael Failed TextBeforeEncript {0} =TextAfterDecript {1}", textBeforeEncript, textAfterDecript);
        }

        
        public void TestDecryptStringForValidKeyValidStringTripleDES()
        {
            textAfterDecript = encryptionHelper.DecryptString(byteKey, byteBeforeDecriptTripleDES, SymetricalCryptographyTypes.TripleDES);
            FrameworkUnitTestAssertion.Assert(textAfterDecript == textBeforeEncript, "Fail. Decription of valid string using valid key and SymetricalCryptographyTypes.TripleDES Failed TextBeforeEncript {0} =TextAfterDecript {1}", textBeforeEncript, textAfterDecript);
        }

        
        public void TestHashForNullStringMD5()
        {
            try
            {
                // A null input is expected to raise an exception that mentions a null value.
                hashBytes = encryptionHelper.HashString(nullHashString, HashCryptographyTypes.MD5);
            }
            catch (Exception e)
            {
                FrameworkUnitTestAssertion.Assert(e.Message.Contains("Value cannot be null"), "Fail. Expectd exception is 'Received Value cannot be null' Received {0}", e.Message);
            }
        }

        
        public void TestHashForEmptyStringMD5()
        {
            // An MD5 digest of empty input is still 16 bytes, but the test checks only that the
            // result is non-empty, not the digest value.
            hashBytes = encryptionHelper.HashString("", HashCryptographyTypes.MD5);
            FrameworkUnitTestAssertion.AssertNotEmpty(hashBytes, "Fail. Encryption of empty string using HashCryptographyTypes.MD5 failed, received empty Array.");
        }

        
        public void TestHashForValidStringMD5()
        {
            // Hashes the fixed input "hash" set in Init.
            hashBytes = encryptionHelper.HashString(hashString, HashCryptographyTypes.MD5);
            FrameworkUnitTestAssertion.AssertNotEmpty(hashBytes, "Fail. Encryption of {0} using HashCryptographyTypes.MD5 failed, received empty Array.", hashString);
        }

        
        public void TestHashForValidStringSHA1()
        {
            // A SHA1 digest is 20 bytes; only non-emptiness is checked.
            hashBytes = encryptionHelper.HashString(hashString, HashCryptographyTypes.SHA1);
            FrameworkUnitTestAssertion.AssertNotEmpty(hashBytes, "Fail. Encryption of {0} using HashCryptographyTypes.SHA1 failed, received empty Array.", hashString);
        }

        
        public void TestHashForValidStringSHA256()
        {
            // A SHA256 digest is 32 bytes; only non-emptiness is checked.
            hashBytes = encryptionHelper.HashString(hashString, HashCryptographyTypes.SHA256);
            FrameworkUnitTestAssertion.AssertNotEmpty(hashBytes, "Fail. Encryption of {0} using HashCryptographyTypes.SHA256 failed, received empty Array.", hashString);
        }

        
        public void TestHashForValidStringSHA384()
        {
            // A SHA384 digest is 48 bytes; only non-emptiness is checked.
            hashBytes = encryptionHelper.HashString(hashString, HashCryptographyTypes.SHA384);
            FrameworkUnitTestAssertion.AssertNotEmpty(hashBytes, "Fail. Encryption of {0} using HashCryptographyTypes.SHA384 failed, received empty Array.", hashString);
        }

        
        public void TestHashForValidStringSHA512()
        {
            // A SHA512 digest is 64 bytes; only non-emptiness is checked.
            hashBytes = encryptionHelper.HashString(hashString, HashCryptographyTypes.SHA512);
            FrameworkUnitTestAssertion.AssertNotEmpty(hashBytes, "Fail. Encryption of {0} using HashCryptographyTypes.TestHashForValidStringSHA512 failed, received empty Array.", hashString);
        }

        
        public void TestBytesArray2StringForValidByteArray()
        {
            // Converts the 23-byte key from Init, or the RSA XML bytes if an RSA test ran since
            // the last Init, and requires a non-empty string.
            string result = EncryptionHelper.BytesArray2String(byteKey);
            FrameworkUnitTestAssertion.Assert(String.IsNullOrEmpty(result) == false, "Fail. Encryption of valid byte arrays with BytesArray2String() was unsuccessful, received {0}.", result);
        }

        
        public void TestBytesArray2StringForNullByteArray()
        {
            // A null input must give null or an empty string rather than throw.
            string result = EncryptionHelper.BytesArray2String(null);
            FrameworkUnitTestAssertion.Assert(string.IsNullOrEmpty(result) == true, "Fail. Encryption of null byte arrays with BytesArray2String() was unsuccessful, received {0}.", result);
        }
    }
}
