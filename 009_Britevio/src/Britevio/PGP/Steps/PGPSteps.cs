/*
 * Exposes the PGP operations as static methods that take and return byte arrays, strings or
 * FileData. Each file method wraps its byte inputs in MemoryStreams and hands them to
 * BouncyCastleProcessor or ClearSignedFileProcessor, which write into an output MemoryStream.
 * Methods returning FileData pack that buffer with a file name. The string methods pass straight
 * through. VerifyFile and DecryptAndVerifyFile turn most failures into false or null instead of
 * throwing.
 */
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using Britevio.PGP.Steps;
using System.IO;
using TorveNor.Data.DataTypes;
using Org.BouncyCastle.Bcpg;
using System;

namespace Britevio.PGP.Steps
{
    [EmbeddedElement()]
    [AutoRegisterMethodsOnClass(true, "PGP Steps", RegisterForAgents = true)]
    public class PGPSteps
    {

        public static FileData EncryptFile(byte[] publicKey, byte[] data, bool binary, string outputFileName)
        {
            using var localStream = new MemoryStream(data);
            using var publicKeyStream = new MemoryStream(publicKey);
            using var outputStream = new MemoryStream();
            // binary is negated before being passed on, so binary=false passes true for that
            // argument.
            BouncyCastleProcessor.EncryptStream(localStream, publicKeyStream, outputStream, !binary);
            // ToArray copies the bytes while outputStream is still open, because the using
            // declarations dispose the streams only after the return expression is evaluated.
            return new FileData(outputFileName, outputStream.ToArray());
        }

        public static string EncryptString(string publicKeyString, string data)
        {
            return BouncyCastleProcessor.EncryptString(data, publicKeyString);
        }

        public static string DecryptString(string privateKeyString, string privateKeyPassword, string data)
        {
            return BouncyCastleProcessor.DecryptString(data, privateKeyString, privateKeyPassword);
        }

        /// <summary>
        /// Wraps its inputs the same way as EncryptFile, but uses the private key and its password.
        /// internalFileLabel and algorithm reach SignStream unchanged.
        /// </summary>
        public static FileData SignFile(string internalFileLabel, byte[] privateKey, string privateKeyPassword, byte[] data, bool binary, Org.BouncyCastle.Bcpg.HashAlgorithmTag algorithm, string outputFileName)
        {
            using var localStream = new MemoryStream(data);
            using var privateKeyStream = new MemoryStream(privateKey);
            using var outputStream = new MemoryStream();
            BouncyCastleProcessor.SignStream(localStream, internalFileLabel, privateKeyStream, privateKeyPassword, outputStream, !binary, algorithm);
            return new FileData(outputFileName, outputStream.ToArray());
        }

        public static FileData ClearSignFile(byte[] privateKey, string privateKeyPassword, byte[] data, Org.BouncyCastle.Bcpg.HashAlgorithmTag algorithm, string outputFileName)
        {
            using var localStream = new MemoryStream(data);
            using var privateKeyStream = new MemoryStream(privateKey);
            using var outputStream = new MemoryStream();
            // Has no binary switch. ClearSignStream reads the data line by line, hashes each line
            // with trailing spaces, tabs and line breaks trimmed, and joins lines with CRLF. It
            // writes the text inside clear-text armor with the signature appended.
            ClearSignedFileProcessor.ClearSignStream(localStream, privateKeyStream, privateKeyPassword, algorithm, outputStream);
            return new FileData(outputFileName, outputStream.ToArray());
        }

        public static FileData DecryptFile(byte[] privateKey, string privateKeyPassword, FileData file)
        {
            using var privateKeyStream = new MemoryStream(privateKey);
            using var inputStream = new MemoryStream(file.Contents);
            using var localOutputStream = new MemoryStream();

            // Passes null where DecryptAndVerifyFile passes the sender's public key stream.
            BouncyCastleProcessor.DecryptStream(inputStream, privateKeyStream, privateKeyPassword, null, localOutputStream);

            // The decrypted result keeps the input file's name.
            return new FileData(file.FileName, localOutputStream.ToArray());
        }

        public static bool VerifyFile(byte[] senderPublicKey, byte[] data)
        {
            using var senderPublicKeyStream = new MemoryStream(senderPublicKey);
            using var localStream = new MemoryStream(data);
            using var outputStream = new MemoryStream();
            // FileIsEncryptedStepsException is rethrown unchanged. Any other exception, such as a
            // missing key or unparsable data, returns false, the same result as a signature that
            // does not match.
            try
            {
                return BouncyCastleProcessor.VerifyStream(localStream, senderPublicKeyStream);
            }
            catch (Exceptions.FileIsEncryptedStepsException)
            {
                throw;
            }
            catch (Exception)
            {
                return false;
            }
            
        }

        public static FileData SignAndEcryptFile(string internalFileLabel, byte[] publicKey, byte[] privateKey, string privateKeyPassword, byte[] data, bool binary, string outputFileName, bool withIntegrityCheck, HashAlgorithmTag algorithm)
        {
            using var localStream = new MemoryStream(data);
            using var privateKeyStream = new MemoryStream(privateKey);
            using var outputStream = new MemoryStream();
            // Builds a one-element recipient array around the single public key. It also passes an
            // empty string, the current UTC time, the negated binary flag, withIntegrityCheck and
            // algorithm to SignAndEncryptStream.
            BouncyCastleProcessor.SignAndEncryptStream(localStream, internalFileLabel, privateKeyStream, privateKeyPassword, string.Empty, new Stream[] { new MemoryStream(publicKey) }, outputStream, DateTime.UtcNow, !binary, withIntegrityCheck, algorithm);
            return new FileData(outputFileName, outputStream.ToArray());
        }

        /// <summary>
        /// Internal, unlike the other methods. Any exception from DecryptStream makes it return
        /// null rather than throw, so callers must check for null.
        /// </summary>
        internal static FileData DecryptAndVerifyFile(byte[] privateKey, string privateKeyPassword, byte[] publicKey, FileData file)
        {
            using var privateKeyStream = new MemoryStream(privateKey);
            using var inputStream = new MemoryStream(file.Contents);
            using var publicKeyStream = new MemoryStream(publicKey);
            using var localOutputStream = new MemoryStream();
            try
            {
                BouncyCastleProcessor.DecryptStream(inputStream, privateKeyStream, privateKeyPassword, publicKeyStream, localOutputStream);
            }
            catch (Exception)
            {
                return null;
            }
            return new FileData(file.FileName, localOutputStream.ToArray());
        }
    }
}
