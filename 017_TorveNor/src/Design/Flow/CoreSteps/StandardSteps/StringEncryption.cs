using System;
using System.Security.Cryptography;
using System.Text;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.ServiceLayer;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using Encoding = System.Text.Encoding;

namespace TorveNor.Design.Flow.CoreSteps.StandardSteps
{
    /// <summary>
    /// The standard string operations 
    /// </summary>
    [ShapeImageAndColorProvider(null, "flow step images|string.svg")]
    [AutoRegisterMethodsOnClass(true, "Data", "Text")]
    public static class StringEncryption
    {
        /// <summary>
        /// Returns the base64 of the 32-byte digest of input in the chosen encoding, so the same
        /// text in different encodings gives different hashes.
        /// </summary>
        public static string HashStringWithSHA256(string input, StringEncodingType encoding)
        {
            var encodedInput = GetEncodingByName(encoding, false).GetBytes(input);

            // Use input string to calculate SHA256 hash
            var sha256 = SHA256.Create();
            var hashBytes = sha256.ComputeHash(encodedInput);
            
            // Convert byte array to a string
            return Convert.ToBase64String(hashBytes);
        }

        /// <summary>
        /// Signs a string by using the 'stringToSign' data with the given 'secretString'.  The result of this is returned as a string.
        /// - Note: The encoding passed in is only used to retrieve string's bytes and convert them into to a string for return.
        /// </summary>
        /// <param name="stringToSign">Data to be signed.</param>
        /// <param name="secretString">Sign the given 'stringToSign' with this secret key.</param>
        /// <param name="encoding">The character encoding to use for the returned string.</param>
        public static string SignStringWithSHA256(string stringToSign, string secretString, StringEncodingType encoding)
        {
            // A null secret is treated as an empty key rather than throwing.
            secretString = secretString ?? string.Empty;
            var encodeType = GetEncodingByName(encoding, false);
            var keyBytes = encodeType.GetBytes(secretString);
            var stringToSignBytes = encodeType.GetBytes(stringToSign);
            // The key and the message are encoded the same way, so a secret with non-ASCII
            // characters signs differently under ASCII than under UTF8.
            using (var hmacSha256 = new HMACSHA256(keyBytes))
            {
                var signedHashBytes = hmacSha256.ComputeHash(stringToSignBytes); ;
                return Convert.ToBase64String(signedHashBytes);
            }
        }

        public static string HashStringWithSHA512(string input, StringEncodingType encoding)
        {
            var encodedInput = GetEncodingByName(encoding, false).GetBytes(input);

            // Use input string to calculate SHA512 hash
            var sha512 = SHA512.Create();
            var hashBytes = sha512.ComputeHash(encodedInput);
            
            // Convert byte array to a string
            return Convert.ToBase64String(hashBytes);
        }
        
        internal static Encoding GetEncodingByName(StringEncodingType encoding, bool includeBom)
        {
            // Any enum value not listed falls back to UTF-16 little-endian.
            Encoding enc = Encoding.Unicode;
            switch(encoding)
            {
                case StringEncodingType.ASCII:
                    enc = Encoding.ASCII;
                    break;
                case StringEncodingType.UTF7:
                    enc = Encoding.UTF7;
                    break;
                case StringEncodingType.UTF8:
                    enc = new UTF8Encoding(includeBom);
                    break;
                case StringEncodingType.UTF32:
                    // UTF-32 follows the machine's byte order, so hashes of UTF-32 text depend on
                    // platform endianness.
                    enc = new UTF32Encoding(!BitConverter.IsLittleEndian, includeBom);
                    break;
                case StringEncodingType.Unicode:
                    enc = Encoding.Unicode;
                    break;
            }
            return enc;
        }
    }
}
