/*
 * Wraps BouncyCastle OpenPGP to encrypt, decrypt, sign, verify and sign-and-encrypt streams and
 * strings. Encryption nests a literal data packet inside optional compression inside an encrypted
 * packet, with optional ASCII armor around the result. Decryption runs the reverse: DecryptStream
 * reads packets from a PgpObjectFactory and dispatches to the private Decrypt overloads according
 * to the packet type found (encrypted list, compressed data, one-pass signature list, signature
 * list or literal data). Key loading, algorithm choice, BUFFER_SIZE, the default internal file
 * name and stream closing come from the Processor base helpers. Signatures are checked while the
 * literal data is copied, so output is already written before a verification failure is thrown.
 */
using System;
using System.IO;
using Org.BouncyCastle.Bcpg;
using Org.BouncyCastle.Bcpg.OpenPgp;
using Org.BouncyCastle.Security;
using Britevio.PGP.Steps.Exceptions;

namespace Britevio.PGP.Steps
{
	/// <summary>
	/// Processor for PGP module based on BouncyCastle
	/// </summary>
	internal class BouncyCastleProcessor: Processor
	{
        #region Encrption methods
		
        /// <summary>
        /// Loads the recipient key through GetPgpPublicKey and always encrypts with an integrity
        /// packet, no pre-flush and the default internal file name.
        /// </summary>
        internal static void EncryptStream(Stream dataStream, Stream publicKeyStream, Stream outputStream, bool asciiArmor)
        {
            PgpPublicKey pgpPublicKey = GetPgpPublicKey(publicKeyStream);
            EncryptStream(dataStream, INTERNAL_FILE_NAME, pgpPublicKey, outputStream, asciiArmor, true, false);
        }

        /// <summary>
        /// Encrypts stream with BouncyCastle PGP Library
        /// </summary>
        /// <param name="dataStream"></param>
        /// <param name="internalFileName"></param>
        /// <param name="pgpPublicKey"></param>
        /// <param name="outputStream"></param>
        /// <param name="asciiArmor"></param>
        /// <param name="withIntegrityPacket"></param>
        /// <param name="flushOutput"></param>
        private static void EncryptStream(Stream dataStream, string internalFileName, PgpPublicKey pgpPublicKey, Stream outputStream, bool asciiArmor, bool withIntegrityPacket, bool flushOutput)
        {
            // Both the compression and the symmetric algorithm are taken from the recipient key by
            // base helpers, so different keys can yield differently packed output.
            CompressionAlgorithmTag compressionAlgorithm = GetCompressionAlgorithm(pgpPublicKey);
            SymmetricKeyAlgorithmTag symmetricKeyAlgorithm = GetEncAlgorithm(pgpPublicKey);
            Stream resStream = outputStream;
            if (asciiArmor)
            {
                // Only this armor wrapper is closed later, so the caller's outputStream stays open
                // after an armored call.
                resStream = new ArmoredOutputStream(resStream);
            }
            try
            {
                // With withIntegrityPacket set, the encrypted packet carries a modification
                // detection code, which the decrypt path checks through IsIntegrityProtected and
                // Verify.
                PgpEncryptedDataGenerator encryptedDataGenerator = new PgpEncryptedDataGenerator(symmetricKeyAlgorithm, withIntegrityPacket, new SecureRandom());
                encryptedDataGenerator.AddMethod(pgpPublicKey);
                if (flushOutput)
                {
                    new BcpgOutputStream(resStream).Flush();
                }
                // Opening with a buffer writes partial-length packets of BUFFER_SIZE, so the total
                // data length need not be known in advance.
                Stream encOut = encryptedDataGenerator.Open(resStream, new byte[BUFFER_SIZE]);
                PgpCompressedDataGenerator compressedDataGenerator = new PgpCompressedDataGenerator(compressionAlgorithm);
                PgpLiteralDataGenerator literalDataGenerator = null;Stream pOut = null;
                try
                {
                    literalDataGenerator = new PgpLiteralDataGenerator();
                    // Uncompressed writes the literal packet straight into the encrypted stream;
                    // any other algorithm puts a compressed packet between them.
                    if (compressionAlgorithm.Equals(CompressionAlgorithmTag.Uncompressed))
                    {
                        pOut = literalDataGenerator.Open(encOut, PgpLiteralData.Binary, internalFileName, DateTime.UtcNow, new byte[BUFFER_SIZE]);
                        CopyStream(dataStream, pOut);
                    }
                    else
                    {
                        pOut = literalDataGenerator.Open(compressedDataGenerator.Open(encOut), PgpLiteralData.Binary, internalFileName, DateTime.UtcNow, new byte[BUFFER_SIZE]);
                        CopyStream(dataStream, pOut);
                    }
                }
                finally
                {
                    // Packets are closed innermost first (literal, then compressed, then
                    // encrypted) so each one finishes before the packet around it is closed.
                    if (literalDataGenerator != null) 
                        literalDataGenerator.Close();
                    
                    pOut.Close();
                }
                compressedDataGenerator.Close();
                encOut.Close();
            }
            catch (PgpException)
            {
                // PgpException is rethrown unchanged with its stack intact; it is not wrapped in a
                // StepsException here.
                throw;
            }
            finally
            {
                // The input stream is closed on every path, including failure, so callers must not
                // reuse it.
                dataStream.Close();
                resStream.Flush();
                if (asciiArmor)
                {
                    // Closing the armor wrapper writes the armor footer; without armor nothing is
                    // closed, only flushed.
                    resStream.Close();
                }
            }
        }

        #endregion
        #region Decryption methods
		
		#region private
        /// <summary>
        /// Copies literal data into outputStream, or when it is null into a new file in the working
        /// directory named after the embedded file name, reduced to its last segment by
        /// Path.GetFileName. Returns the embedded name and closes neither stream.
        /// </summary>
        private static string Decrypt(PgpLiteralData data, Stream outputStream)
		{
			PgpLiteralData pgpLiteralData = data;
			string fileName = pgpLiteralData.FileName;
			Stream inputStream = pgpLiteralData.GetInputStream();
			if(outputStream == null)
				outputStream = new FileStream(Path.GetFileName(fileName), FileMode.Create);

			int count;
			byte[] buf = new byte[BUFFER_SIZE];

			while ((count = inputStream.Read(buf, 0, buf.Length)) > 0)
				outputStream.Write(buf, 0, count);

			return fileName;
		}

		/// <summary>
		/// Used for one-pass signed messages: each chunk is also fed to the one-pass signature when
		/// one was initialised. Unlike the plain overload, the output stream is closed at the end,
		/// including a caller-supplied one.
		/// </summary>
		private static string Decrypt(PgpLiteralData data, PgpOnePassSignature siganture, Stream outputStream)
		{
			string fileOutput = data.FileName;
			Stream dataStream = data.GetInputStream();
			Stream resultStream = outputStream;
			if(outputStream == null)
				resultStream = new FileStream(Path.GetFileName(fileOutput), FileMode.Create);

			int read;
			byte[] buf = new byte[BUFFER_SIZE];

			while ((read = dataStream.Read(buf, 0, buf.Length)) > 0)
			{
				if(siganture != null)
					siganture.Update(buf, 0, read);

				resultStream.Write(buf, 0, read);
			}
			CloseStream(resultStream);
			return fileOutput;
		}

		/// <summary>
		/// Used when the signature list precedes the data: the chunks update the signature as they
		/// are written. outputStream is written without a null check, and only the literal input
		/// stream is closed.
		/// </summary>
		private static string Decrypt(PgpLiteralData data, PgpSignature signature, Stream outputStream)
		{
			string outputFileName = data.FileName;
			Stream inputStream = data.GetInputStream();
			int read;
			byte[] buf = new byte[BUFFER_SIZE];
			while ((read = inputStream.Read(buf, 0, buf.Length)) > 0)
			{
				if(signature !=null)
					signature.Update(buf, 0, read);
				
				outputStream.Write(buf, 0, read);
			}
			CloseStream(inputStream);
			return outputFileName;
		}

		/// <summary>
		/// With a public key stream, scans the list in order and uses the first signature of type
		/// 0, 1 or DefaultCertification whose KeyId resolves to a key; for example, if the first
		/// entry's key is missing and the second's is found, the second is verified. Without a key
		/// stream, signature stays null and the data is copied unchecked.
		/// </summary>
		private static string Decrypt(PgpSignatureList list, PgpObjectFactory factory, Stream publicKeyStream, Stream outputStream)
		{
			PgpSignature signature = null;
			if (publicKeyStream != null)
			{
				PgpPublicKey publicKey = null;
				for (int i = 0; i < list.Count; i++)
				{
					signature = list[i];
					if (signature.SignatureType == 0 || signature.SignatureType == 1 || signature.SignatureType == PgpSignature.DefaultCertification)
					{
						publicKey = GetPgpPublicKey(publicKeyStream, signature.KeyId);
						if(publicKey != null)
							break;
					}
				}
				// Reached when no entry qualified or none of their keys were found in the key
				// stream.
				if(publicKey == null)
					throw new Britevio.PGP.Steps.Exceptions.StepsException("Can't find public key!");

				signature.InitVerify(publicKey);
			}
			// The packet after the signature list must be literal data; anything else throws with
			// its type name.
			object pgpObject = factory.NextPgpObject();
			string outputFileName = string.Empty;
			if(!(pgpObject is PgpLiteralData))
				throw new Britevio.PGP.Steps.Exceptions.StepsException("Incorrect data type "+pgpObject.GetType().ToString());

			outputFileName = Decrypt((PgpLiteralData)pgpObject, signature, outputStream);
			// Verification can only run after all data has been hashed, so the output is already
			// complete when this throws.
			if (signature != null && !signature.Verify())
			{
				throw new VerifyStepsException();
			}
			return outputFileName;
		}

		/// <summary>
		/// One-pass signed form: a header list before the data and the real signatures after it.
		/// The first entry whose KeyId resolves to a public key is selected and initialised for
		/// verification; without a key stream no check is made.
		/// </summary>
		private static string Decrypt(PgpOnePassSignatureList signList, PgpObjectFactory factory, Stream publicKeyStream, Stream outputStream)
		{
			PgpOnePassSignature siganture = null;
			PgpPublicKey pgpPublicKey = null;

			if (publicKeyStream != null)
			{
				for (int i = 0; i != signList.Count; i++)
				{
					siganture = signList[i];
					pgpPublicKey = GetPgpPublicKey(publicKeyStream,siganture.KeyId);
					if(pgpPublicKey != null)
						break;
				}
				if (pgpPublicKey == null)
					throw new Britevio.PGP.Steps.Exceptions.StepsException("Can't find public key!");

				siganture.InitVerify(pgpPublicKey);
			}

			string outputFileName = string.Empty;
			object pgpObject = factory.NextPgpObject();
			if (!(pgpObject is PgpLiteralData))
				throw new Britevio.PGP.Steps.Exceptions.StepsException("Incorrect data type " + pgpObject.GetType().ToString());

			outputFileName = Decrypt((PgpLiteralData)pgpObject, siganture, outputStream);
			// The signature list trails the literal data; when verifying, its absence is treated
			// the same as a failed signature.
			object nextPgpObject = factory.NextPgpObject();
			if (nextPgpObject == null && publicKeyStream != null)
				throw new VerifyStepsException();
			if (nextPgpObject != null && publicKeyStream != null)
			{
				PgpSignatureList pgpSignatureList = (PgpSignatureList)nextPgpObject;

				// Only the first signature in the trailing list is compared against the selected
				// one-pass entry.
				if (!siganture.Verify(pgpSignatureList[0]))
				{
					throw new VerifyStepsException();
				}
			}
			return outputFileName;
		}

		/// <summary>
		/// Unpacks a compressed packet and dispatches on its first inner packet. isSigned is set
		/// for either signature form even when not verifying, and verifying an unsigned literal
		/// packet fails with "No sign".
		/// </summary>
		private static string Decrypt(PgpCompressedData pgpCompressedData, bool isVerify, out bool isSigned, Stream publicKeyStream, Stream outputStream)
		{
			isSigned = false;
			PgpObjectFactory factory = new PgpObjectFactory(pgpCompressedData.GetDataStream());
			object pgpObject = factory.NextPgpObject();

			if(pgpObject is PgpLiteralData)
			{
				if(isVerify)
					throw new StepsException("No sign");

				return Decrypt((PgpLiteralData)pgpObject, outputStream);
			}
			else if(pgpObject is PgpOnePassSignatureList)
			{
				isSigned = true;
				if (isVerify)
					return Decrypt((PgpOnePassSignatureList)pgpObject, factory, publicKeyStream, outputStream);
				else
					return Decrypt((PgpOnePassSignatureList)pgpObject, factory, null, outputStream);
			}
			else if(pgpObject is PgpSignatureList)
			{
				isSigned = true;
				if (isVerify)
					return Decrypt((PgpSignatureList)pgpObject, factory, publicKeyStream, outputStream);
				else
					return Decrypt((PgpSignatureList)pgpObject, factory, null, outputStream);
			}
			else
			{
				throw new StepsException("Incorrect data type "+pgpObject.GetType().ToString());
			}
		}

		/// <summary>
		/// Tries each public-key encrypted session in list order and stops at the first whose KeyId
		/// yields a private key for the password; other kinds of entries are skipped.
		/// privateKeyPassword must be non-null because ToCharArray is called on it.
		/// </summary>
		private static string Decrypt(PgpEncryptedDataList list, bool isVerify, out bool isSigned, Stream privateKeyStream, string privateKeyPassword, Stream publicKeyStream, Stream outputStream)
		{
			isSigned = false;
			PgpSecretKeyRingBundle pgpSecretKeyRingBundle = GetSecretKeyRingBundle(privateKeyStream);
			PgpPrivateKey privateKey = null;
			PgpPublicKeyEncryptedData publicKeyED = null;

			foreach (object encryptedData in list.GetEncryptedDataObjects())
			{
				if(encryptedData is PgpPublicKeyEncryptedData)
				{
					publicKeyED = (PgpPublicKeyEncryptedData)encryptedData;
					privateKey = GetPrivateKey(pgpSecretKeyRingBundle, publicKeyED.KeyId, privateKeyPassword.ToCharArray());
					if(privateKey != null)
						break;
				}
			}

			// Covers both an empty match and a list without any public-key entries.
			if(privateKey == null)
				throw new Britevio.PGP.Steps.Exceptions.StepsException("Wrong private key");

			string outputFileName = string.Empty;
			// GetDataStream decrypts the session key with the private key and yields the plaintext
			// packet stream for a new factory.
			PgpObjectFactory factory = new PgpObjectFactory(publicKeyED.GetDataStream(privateKey));
			object message = factory.NextPgpObject();
			if(message is PgpCompressedData)
			{
				// isSigned is forwarded from the compressed branch; the literal branch leaves it
				// false.
				outputFileName = Decrypt((PgpCompressedData)message, isVerify, out isSigned, publicKeyStream, outputStream);
			}
			else if(message is PgpOnePassSignatureList)
			{
				isSigned = true;
				if (isVerify)
					outputFileName = Decrypt((PgpOnePassSignatureList)message, factory, publicKeyStream, outputStream);
				else
					outputFileName = Decrypt((PgpOnePassSignatureList)message, factory, null, outputStream);
			}
			else if(message is PgpLiteralData)
			{
				if(isVerify)
					throw new StepsException("No sign");

				outputFileName = Decrypt((PgpLiteralData)message, outputStream);
			}
			else
			{
				throw new StepsException("Incorrect data type "+message.GetType().ToString());
			}

			// The integrity code trails the data, so it can only be checked after the payload has
			// been fully read and written.
			if(publicKeyED != null && publicKeyED.IsIntegrityProtected() && !publicKeyED.Verify())
				throw new VerifyStepsException();

			return outputFileName;
		}
		#endregion



        /// <summary>
        /// Accepts armored or binary input, since GetDecoderStream detects armor. Clear-signed text
        /// is rejected, a leading marker packet is skipped, and the first real packet chooses the
        /// branch. A public key stream makes a signature mandatory and verified; without one,
        /// signatures are ignored. isSigned is computed but not returned.
        /// </summary>
        internal static string DecryptStream(Stream encryptedStream, Stream privateKeyStream, string privateKeyPassword, Stream publicKeyStream, MemoryStream outputStream)
        {
            Stream decoderStream = null;
            string fileName = String.Empty;
            Stream resultStream = outputStream;
            try
            {
                decoderStream = PgpUtilities.GetDecoderStream(encryptedStream);
                if ((decoderStream is ArmoredInputStream) && ((ArmoredInputStream)decoderStream).IsClearText())//we have clear text
                {
                    throw new StepsException("Clear text");
                }
                PgpObjectFactory factory = new PgpObjectFactory(decoderStream);
                object message = null;
                try
                {
                    message = factory.NextPgpObject();
                }
                catch (IOException)
                {
                    // An IOException while reading the first packet is reported as a
                    // StepsException rather than propagated.
                    throw new StepsException("I/O problem");
                }
                // Only one marker packet is skipped; the next object decides the branch.
                if (message is PgpMarker)
                {
                    message = factory.NextPgpObject();
                }
                bool isSigned = false;
                if (message is PgpEncryptedDataList)
                {
                    PgpEncryptedDataList encryptedDataList = (PgpEncryptedDataList)message;
                    bool isVerify = publicKeyStream != null;
                    return Decrypt(encryptedDataList, isVerify, out isSigned, privateKeyStream, privateKeyPassword, publicKeyStream, resultStream);
                }
                else if (message is PgpCompressedData)
                {
                    PgpCompressedData pgpCompressedData = (PgpCompressedData)message;
                    bool isVerify = publicKeyStream != null;
                    return Decrypt(pgpCompressedData, isVerify, out isSigned, publicKeyStream, resultStream);
                }
                else if (message is PgpLiteralData)
                {
                    if (publicKeyStream != null)
                        throw new StepsException("No sign");

                    return Decrypt((PgpLiteralData)message, resultStream);
                }
                // Reached for any other first packet type, including a missing one.
                throw new Britevio.PGP.Steps.Exceptions.StepsException("Can't decode");
            }
            catch (PgpException)
            {
                // Any PgpException from the nested calls becomes the same generic message; other
                // exceptions propagate unchanged.
                throw new Britevio.PGP.Steps.Exceptions.StepsException("Can't decode");
            }
            finally
            {
                // The decoder stream is always closed, whichever branch returned or threw.
                CloseStream(decoderStream);
            }
        }

		#endregion
		#region String methods
		/// <summary>
		/// The key text is read as ASCII bytes and the data as UTF-8, then armored encryption is
		/// forced, so the output is ASCII and decodes losslessly back into a string.
		/// </summary>
		internal static string EncryptString(string data, string publicKeyString)
		{
			Stream keyStream = null;
			Stream dataStream = null;
			MemoryStream resultStream = null;

			string resultString = string.Empty;
			try
			{
				resultStream = new MemoryStream();
				keyStream = new MemoryStream(System.Text.Encoding.ASCII.GetBytes(publicKeyString));
				dataStream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(data.ToCharArray()));
				EncryptStream(dataStream, keyStream, resultStream, true);
				resultString = System.Text.Encoding.ASCII.GetString(resultStream.ToArray());
			}
			finally
			{
				// EncryptStream already closed dataStream; closing it here again is expected to
				// have no further effect.
				CloseStream(resultStream);
				CloseStream(keyStream);
				CloseStream(dataStream);
			}

			return resultString;
		}

		/// <summary>
		/// No public key stream is passed, so any signature in the message is ignored, and the
		/// decrypted bytes are read as UTF-8 to match EncryptString.
		/// </summary>
		internal static string DecryptString(string data, string privateKeyString, string privateKeyPassword)
		{
			Stream dataStream = null;
			Stream privateKeyStream = null;
			MemoryStream outStream =  null;

			string resultString = string.Empty;
			try
			{
				dataStream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(data.ToCharArray()));
				privateKeyStream = new MemoryStream(System.Text.Encoding.ASCII.GetBytes(privateKeyString));
				outStream = new MemoryStream();

				DecryptStream(dataStream, privateKeyStream, privateKeyPassword, null, outStream);
				// The one-pass path may already have closed outStream, but MemoryStream.ToArray
				// still returns its contents after closing.
				resultString = System.Text.Encoding.UTF8.GetString(outStream.ToArray());
			}
			finally
			{
				CloseStream(outStream);
				CloseStream(privateKeyStream);
				CloseStream(dataStream);
			}

			return resultString;
		}
		#endregion

        #region Signing methods

        /// <summary>
        /// Produces a signed but unencrypted message: one-pass header, literal data and signature,
        /// inside a compressed packet unless the key indicates Uncompressed. A null or empty
        /// internal name falls back to the default.
        /// </summary>
        internal static void SignStream(Stream dataStream, string internalFileName, Stream privateKeyStream, string privateKeyPassword, Stream outStream, bool asciiArmor, HashAlgorithmTag hashAlgorithm)
        {
            if (internalFileName == null || String.Empty.Equals(internalFileName))
            {
                internalFileName = INTERNAL_FILE_NAME;
            }
            PgpSecretKey pgpSecKey = GetPgpSecretKey(privateKeyStream);

            // Keys with version 3 are rejected before any output is written.
            if (pgpSecKey.PublicKey != null && pgpSecKey.PublicKey.Version == 3)
            {
                throw new Britevio.PGP.Steps.Exceptions.StepsException("Old Key version");
            }
            if (asciiArmor)
            {
                outStream = new ArmoredOutputStream(outStream);
            }
            // The private key is unlocked with the password before the signature generator is set
            // up.
            PgpPrivateKey privateKey = GetPrivateKey(pgpSecKey, privateKeyPassword);
            PgpSignatureGenerator signatureGenerator = new PgpSignatureGenerator(pgpSecKey.PublicKey.Algorithm, hashAlgorithm);
            signatureGenerator.InitSign(PgpSignature.BinaryDocument, privateKey);
            // Each SetHashedSubpackets call replaces the previous set, so only the last user ID
            // remains as the signer user ID.
            foreach (string userId in pgpSecKey.PublicKey.GetUserIds())
            {
                PgpSignatureSubpacketGenerator spGenerator = new PgpSignatureSubpacketGenerator();
                spGenerator.SetSignerUserId(false, userId);
                signatureGenerator.SetHashedSubpackets(spGenerator.Generate());
            }
            CompressionAlgorithmTag compressionAlgorithmTag = GetCompressionAlgorithm(pgpSecKey.PublicKey);
            PgpCompressedDataGenerator compressedDataGenerator = new PgpCompressedDataGenerator(compressionAlgorithmTag);
            BcpgOutputStream bcpgOutputStream = null;
            if (compressionAlgorithmTag.Equals(CompressionAlgorithmTag.Uncompressed))
            {
                bcpgOutputStream = new BcpgOutputStream(outStream);
            }
            else
            {
                bcpgOutputStream = new BcpgOutputStream(compressedDataGenerator.Open(outStream));
            }
            // The one-pass header must precede the literal data so a verifier can hash the data
            // while reading it.
            signatureGenerator.GenerateOnePassVersion(false).Encode(bcpgOutputStream);

            FileInfo fileInfo = new FileInfo(internalFileName);
            PgpLiteralDataGenerator literalDataGenerator = new PgpLiteralDataGenerator();
            Stream literalOutputStream = literalDataGenerator.Open(bcpgOutputStream, PgpLiteralData.Binary, internalFileName, DateTime.UtcNow, new byte[BUFFER_SIZE]);

            byte[] buf = new byte[BUFFER_SIZE];
            int read = 0;
            // The same chunk goes to the literal packet and to the signature hash, so the
            // signature covers exactly the bytes written.
            while ((read = dataStream.Read(buf, 0, buf.Length)) > 0)
            {
                literalOutputStream.Write(buf, 0, read);
                signatureGenerator.Update(buf, 0, read);
            }
            // Order matters: the literal packet ends before the signature is encoded, and both are
            // inside the compressed packet before it is closed.
            literalDataGenerator.Close();
            signatureGenerator.Generate().Encode(bcpgOutputStream);
            compressedDataGenerator.Close();
            if (asciiArmor)
            {
                // Only the armor wrapper is closed; the caller's stream stays open, and without
                // armor nothing is closed or flushed here.
                outStream.Close();
            }
        }

        /// <summary>
        /// Returns the signature check result for a clear-signed text or a one-pass signed message,
        /// optionally compressed; keyIn is read as a public key ring bundle. Only the first
        /// one-pass entry and the first trailing signature are compared. Any other first packet,
        /// such as encrypted data, throws FileIsEncryptedStepsException.
        /// </summary>
        public static bool VerifyStream(Stream inputStream, Stream keyIn)
        {
            inputStream = PgpUtilities.GetDecoderStream(inputStream);
            PgpObjectFactory factory = null;
            if (inputStream is ArmoredInputStream)
            {
                ArmoredInputStream isagInStream = (ArmoredInputStream)inputStream;
                if (isagInStream.IsClearText())
                {
                    try
                    {
                        return ClearSignedFileProcessor.VerifyFile(isagInStream, keyIn);
                    }
                    catch (SignatureException)
                    {
                        return false;
                    }
                }
            }
            factory = new PgpObjectFactory(inputStream);
            object pgpObject = factory.NextPgpObject();
            if (pgpObject is PgpCompressedData || pgpObject is PgpOnePassSignatureList)
            {
                if (pgpObject is PgpCompressedData)
                {
                    // Compressed content is unpacked first; its first inner packet must then be
                    // the one-pass list for the cast below.
                    factory = new PgpObjectFactory(((PgpCompressedData)pgpObject).GetDataStream());
                    pgpObject = factory.NextPgpObject();
                }
                PgpOnePassSignature onePassSignature = ((PgpOnePassSignatureList)pgpObject)[0];
                Stream dIn = ((PgpLiteralData)factory.NextPgpObject()).GetInputStream();

                PgpPublicKeyRingBundle keyRingBundle = new PgpPublicKeyRingBundle(PgpUtilities.GetDecoderStream(keyIn));
                PgpPublicKey publicKey = keyRingBundle.GetPublicKey(onePassSignature.KeyId);
                if (publicKey == null)
                {
                    // Thrown when the signer's KeyId is not in the supplied key ring bundle.
                    throw new Britevio.PGP.Steps.Exceptions.WrongPublicKeyStepsException();
                }
                onePassSignature.InitVerify(publicKey);
                int ch;
                // The data is hashed one byte at a time; its content is consumed only for
                // verification, not written anywhere.
                while ((ch = dIn.ReadByte()) >= 0)
                {
                    onePassSignature.Update((byte)ch);
                }
                PgpSignatureList signatureList = (PgpSignatureList)factory.NextPgpObject();
                return onePassSignature.Verify(signatureList[0]);
            }
            throw new Britevio.PGP.Steps.Exceptions.FileIsEncryptedStepsException();
        }
        /// <summary>
        /// Signs with the private key and encrypts to every key in publicKeyStreams, plus s1 when
        /// it is non-empty. Packets nest as encrypted, then optionally compressed, then one-pass
        /// header, literal data labelled with date, and signature. At least one public key stream
        /// is needed because the algorithms come from publicKeys[0]. Every stream passed in is
        /// closed by the end.
        /// </summary>
        internal static void SignAndEncryptStream(Stream inputStream, string internalFileLabel, Stream privateKeyStream, string privateKeyPassword, string s1, Stream[] publicKeyStreams, Stream encryptedStream, DateTime date, bool armorAscii, bool withIntegrityCheck, HashAlgorithmTag hashAlgorithm)
        {
            if (internalFileLabel == null || String.Empty.Equals(internalFileLabel))
            {
                internalFileLabel = INTERNAL_FILE_NAME;
            }
            PgpSecretKey pgpSecKey = GetPgpSecretKey(privateKeyStream);

            if (pgpSecKey.PublicKey != null && pgpSecKey.PublicKey.Version == 3)
            {
                throw new Britevio.PGP.Steps.Exceptions.StepsException("Old Key version");
            }
            PgpLiteralDataGenerator pgpLiteralDataGenerator = null;
            PgpEncryptedDataGenerator pgpEncryptedDataGenerator = null;
            PgpCompressedDataGenerator pgpCompressedDataGenerator = null;
            PgpSignatureGenerator pgpSignatureGenerator = null;
            Stream resultStream = null; 
            Stream compressedStream = null; 
            Stream literalOut = null; 
            Stream armoredStream = null;
            if (armorAscii)
            {
                // armoredStream keeps the caller's stream so both it and the armor wrapper can be
                // closed at the end.
                armoredStream = encryptedStream;
                encryptedStream = new ArmoredOutputStream(armoredStream);
            }
            PgpPublicKey[] publicKeys = new PgpPublicKey[publicKeyStreams.Length];
            for (int i=0; i<publicKeyStreams.Length; i++)
            {
                publicKeys[i] = GetPgpPublicKey(publicKeyStreams[i]);
            }
            // The first recipient alone chooses compression and cipher; other recipients' keys do
            // not affect them.
            CompressionAlgorithmTag compressionAlgorithm = GetCompressionAlgorithm(publicKeys[0]);
            SymmetricKeyAlgorithmTag encryptionAlgorithm = GetEncAlgorithm(publicKeys[0]);
            try
            {
                pgpEncryptedDataGenerator = new PgpEncryptedDataGenerator(encryptionAlgorithm, withIntegrityCheck, new SecureRandom());
                if (s1 != null && !String.Empty.Equals(s1))
                {
                    // s1 is added as a passphrase-based method next to the public keys, so the
                    // message can be opened with either.
                    pgpEncryptedDataGenerator.AddMethod(s1.ToCharArray(), hashAlgorithm);
                }
                foreach (PgpPublicKey publicKey in publicKeys)
                {
                    pgpEncryptedDataGenerator.AddMethod(publicKey);
                }
                resultStream = pgpEncryptedDataGenerator.Open(encryptedStream, new byte[BUFFER_SIZE]);

                PgpPrivateKey privateKey = GetPrivateKey(pgpSecKey, privateKeyPassword);
                pgpSignatureGenerator = new PgpSignatureGenerator(pgpSecKey.PublicKey.Algorithm, hashAlgorithm);
                pgpSignatureGenerator.InitSign(PgpSignature.BinaryDocument, privateKey);
                foreach (string userId in pgpSecKey.PublicKey.GetUserIds())
                {
                    PgpSignatureSubpacketGenerator spGenerator = new PgpSignatureSubpacketGenerator();
                    spGenerator.SetSignerUserId(false, userId);
                    pgpSignatureGenerator.SetHashedSubpackets(spGenerator.Generate());

                    // The loop stops after the first user ID, so only that one is set as signer
                    // user ID.
                    break;
                }
                pgpCompressedDataGenerator = new PgpCompressedDataGenerator(compressionAlgorithm);
                compressedStream = null;
                pgpLiteralDataGenerator = new PgpLiteralDataGenerator();
                literalOut = null;
                if (compressionAlgorithm == CompressionAlgorithmTag.Uncompressed)
                {
                    // The one-pass header goes into whichever layer will hold the literal data
                    // and, later, the signature.
                    pgpSignatureGenerator.GenerateOnePassVersion(false).Encode(resultStream);
                    literalOut = pgpLiteralDataGenerator.Open(resultStream, PgpLiteralData.Binary, internalFileLabel, date, new byte[BUFFER_SIZE]);
                }
                else
                {
                    compressedStream = pgpCompressedDataGenerator.Open(resultStream);
                    pgpSignatureGenerator.GenerateOnePassVersion(false).Encode(compressedStream);
                    literalOut = pgpLiteralDataGenerator.Open(compressedStream, PgpLiteralData.Binary, internalFileLabel, date, new byte[BUFFER_SIZE]);
                }
                
                byte[] buf = new byte[BUFFER_SIZE];
                int len = 0;

                while ((len = inputStream.Read(buf, 0, buf.Length)) > 0)
                {
                    literalOut.Write(buf, 0, len);
                    pgpSignatureGenerator.Update(buf, 0, len);
                }
                // The input stream is closed only on success; the finally block below closes the
                // other streams.
                inputStream.Close();
            }
            finally
            {
                CloseStream(literalOut);
                if (pgpLiteralDataGenerator != null)
                    pgpLiteralDataGenerator.Close();

                if (pgpSignatureGenerator != null)
                {
                    // The signature is written to the same layer as the one-pass header, so the
                    // two bracket the literal data. This runs in finally, after the literal packet
                    // has been closed.
                    if (compressedStream == null)
                    {
                        pgpSignatureGenerator.Generate().Encode(resultStream);
                    }
                    else
                    {
                        pgpSignatureGenerator.Generate().Encode(compressedStream);
                    }
                }
                CloseStream(compressedStream);
                if (pgpCompressedDataGenerator != null)
                {
                    pgpCompressedDataGenerator.Close();
                }
                
                CloseStream(resultStream);
                if (pgpEncryptedDataGenerator != null)
                {
                    pgpEncryptedDataGenerator.Close();
                }
                // This closes the armor wrapper, which writes its footer, or the caller's stream
                // when unarmored; with armor, the caller's stream is closed next.
                CloseStream(encryptedStream);
                if (armorAscii)
                {
                    CloseStream(armoredStream);
                }
                CloseStream(privateKeyStream);
                foreach (Stream pStr in publicKeyStreams)
                {
                    CloseStream(pStr);
                }
            }
        }
        #endregion
    }
}
