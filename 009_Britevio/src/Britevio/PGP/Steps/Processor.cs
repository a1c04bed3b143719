/*
 * Shared key-loading and preference-reading helpers for the PGP processors, which derive from this
 * class. Key streams are parsed by GetPublicKeyRingBundle or GetSecretKeyRingBundle, which accept
 * armored or binary input. The key pickers then walk the bundle in order, take the first key that
 * fits, and throw a Wrong...StepsException when none does. GetPrivateKey unlocks a secret key with
 * a password. The Get...Algorithm methods read preference subpackets from a public key's
 * signatures and fall back to fixed defaults.
 */
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using Britevio.PGP.Steps.Exceptions;
using Org.BouncyCastle.Bcpg;
using Org.BouncyCastle.Bcpg.OpenPgp;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Org.BouncyCastle.Utilities.IO;


namespace Britevio.PGP.Steps
{
    class Processor
    {

        #region CONSTANTS
        /// <summary>
        /// 1,048,576 bytes (1 MiB). It sizes CopyStream's buffer and the initial capacity of the
        /// signed-text buffer in ClearSignedFileProcessor.VerifyFile.
        /// </summary>
        protected const int BUFFER_SIZE = 1048576;
        protected const string INTERNAL_FILE_NAME = "out.dat";
        #endregion
        #region UTILITY METHODS

        /// <summary>
        /// Ignores null, and swallows any exception from Close or Dispose, so the caller cannot
        /// tell whether closing failed.
        /// </summary>
        protected static void CloseStream(Stream stream)
        {
            if (stream != null)
            {
                try
                {
                    stream.Close();
                    stream.Dispose();
                }catch { }
                
            }
        }

        protected static PgpPublicKeyRingBundle GetPublicKeyRingBundle(Stream inputStream)
        {
            Stream keyIn = PgpUtilities.GetDecoderStream(inputStream);
            // GetDecoderStream detects armor; binary key data is parsed directly into a single
            // bundle.
            if (!(keyIn is ArmoredInputStream)) return new PgpPublicKeyRingBundle(keyIn);

            ArmoredInputStream armoredKeyIn = (ArmoredInputStream)keyIn;
            // For armored input, the first non-empty bundle is returned. If the stream ends with
            // none found, the bundle built from what remains is returned whatever its count.
            while (!armoredKeyIn.IsEndOfStream())
            {
                PgpPublicKeyRingBundle bundle = new PgpPublicKeyRingBundle(armoredKeyIn);
                if (bundle.Count > 0) return bundle;
            }
            return new PgpPublicKeyRingBundle(armoredKeyIn);
        }

        /// <summary>
        /// Handles armored and binary input the same way as GetPublicKeyRingBundle, but for secret
        /// key rings.
        /// </summary>
        protected static PgpSecretKeyRingBundle GetSecretKeyRingBundle(Stream inputStream)
        {
            Stream keyIn = PgpUtilities.GetDecoderStream(inputStream);
            if (!(keyIn is ArmoredInputStream)) return new PgpSecretKeyRingBundle(keyIn);

            ArmoredInputStream armoredKeyIn = (ArmoredInputStream)keyIn;
            while (!armoredKeyIn.IsEndOfStream())
            {
                PgpSecretKeyRingBundle bundle = new PgpSecretKeyRingBundle(armoredKeyIn);
                if (bundle.Count > 0) return bundle;
            }
            return new PgpSecretKeyRingBundle(armoredKeyIn);
        }


        /// <summary>
        /// Scans rings, then the keys within each ring, in bundle order and returns the first key
        /// flagged IsEncryptionKey. An empty bundle or one with no such key throws
        /// WrongPublicKeyStepsException rather than returning null.
        /// </summary>
        protected static PgpPublicKey GetPgpPublicKey(Stream inputStream)
        {
            foreach (PgpPublicKeyRing keyRing in GetPublicKeyRingBundle(inputStream).GetKeyRings())
            {
                foreach (PgpPublicKey key in keyRing.GetPublicKeys())
                {
                    if (key.IsEncryptionKey)
                    {
                        return key;
                    }
                }
            }
           throw new WrongPublicKeyStepsException();
        }

        /// <summary>
        /// Matches on the 64-bit key ID instead of the encryption flag, so a signing-only key can
        /// be returned. No match throws WrongPublicKeyStepsException.
        /// </summary>
        protected static PgpPublicKey GetPgpPublicKey(Stream inputStream, long keyId)
        {
            foreach (PgpPublicKeyRing keyRing in GetPublicKeyRingBundle(inputStream).GetKeyRings())
            {
                foreach (PgpPublicKey key in keyRing.GetPublicKeys())
                {
                    if (key.KeyId == keyId)
                    {
                        return key;
                    }
                }
            }
            throw new WrongPublicKeyStepsException();
        }

        /// <summary>
        /// The first defined value in a preference list wins. Later
        /// signatures are read only if none held a defined value.
        /// </summary>
        protected HashAlgorithmTag GetHashAlgorithm(PgpPublicKey key)
        {
            // curValue -1 means no defined value has been found yet. Example: a first signature
            // listing [8, 2] sets curValue to 8 and breaks, the outer loop stops, and Sha256 (8)
            // is returned. With no defined value anywhere, the default Sha256 is returned.
            const HashAlgorithmTag defaultValue = HashAlgorithmTag.Sha256;
            int curValue = -1;
            IEnumerator signatures = key.GetSignatures().GetEnumerator();
            while ((curValue == -1) && signatures.MoveNext())
            {
                PgpSignature sig = (PgpSignature)signatures.Current;
                if (sig.GetHashedSubPackets() != null && sig.GetHashedSubPackets().GetPreferredHashAlgorithms() != null)
                {
                    foreach (int value in sig.GetHashedSubPackets().GetPreferredHashAlgorithms())
                    {
                        if (Enum.IsDefined(typeof(HashAlgorithmTag), value))
                        {
                            curValue = value;
                            break;
                        }
                    }
                }

            }
            if (curValue == -1)
                return defaultValue;
            else
                return (HashAlgorithmTag)curValue;

        }

        /// <summary>
        /// Takes the first secret key whose IsSigningKey is true, scanning rings then keys in
        /// bundle order. Both loops stop once key is set. If none qualifies,
        /// WrongPrivateKeyStepsException is thrown, so callers never get null.
        /// </summary>
        protected static PgpSecretKey GetPgpSecretKey(Stream stream)
        {

            PgpSecretKeyRingBundle bundle = GetSecretKeyRingBundle(stream);
            PgpSecretKey key = null;
            IEnumerator keyRings = bundle.GetKeyRings().GetEnumerator();
            while ((key == null) && keyRings.MoveNext())
            {
                PgpSecretKeyRing keyRing = (PgpSecretKeyRing)keyRings.Current;
                IEnumerator secretKeys = keyRing.GetSecretKeys().GetEnumerator();
                while ((key == null) && secretKeys.MoveNext())
                {
                    PgpSecretKey k = (PgpSecretKey)secretKeys.Current;
                    if (k.IsSigningKey)
                    {
                        key = k;
                    }
                }
            }

            if (key == null)
            {
                throw new WrongPrivateKeyStepsException();
            }

            return key;
        }

        /// <summary>
        /// The inner loop has no break, so the last defined value in a signature's list wins. The
        /// outer loop still stops after the first signature that had one. Example: [2, 1] sets
        /// curValue to 2 then 1 and returns Zip. Zip is also the default.
        /// </summary>
        protected static CompressionAlgorithmTag GetCompressionAlgorithm(PgpPublicKey key)
        {
            CompressionAlgorithmTag defaultValue = CompressionAlgorithmTag.Zip;
            int curValue = -1;

            IEnumerator signatures = key.GetSignatures().GetEnumerator();
            while ((curValue == -1) && signatures.MoveNext())
            {
                PgpSignature sig = (PgpSignature)signatures.Current;
                if (sig.GetHashedSubPackets() != null && sig.GetHashedSubPackets().GetPreferredCompressionAlgorithms() != null)
                {
                    foreach (int value in sig.GetHashedSubPackets().GetPreferredCompressionAlgorithms())
                    {
                        if (Enum.IsDefined(typeof(CompressionAlgorithmTag), value))
                        {
                            curValue = value;
                        }
                    }
                }

            }
            if (curValue == -1)
                return defaultValue;
            else
                return (CompressionAlgorithmTag)curValue;

        }

        /// <summary>
        /// Takes the first defined symmetric preference. Without one, version 3 keys get Idea and
        /// all other keys get Cast5.
        /// </summary>
        protected static SymmetricKeyAlgorithmTag GetEncAlgorithm(PgpPublicKey key)
        {
            const SymmetricKeyAlgorithmTag defaultKeys = SymmetricKeyAlgorithmTag.Cast5;
            // Null is both the sentinel and a defined member (0). A list whose first entry is 0
            // therefore breaks with curValue still Null, and the next signature is read.
            SymmetricKeyAlgorithmTag curValue = SymmetricKeyAlgorithmTag.Null;
            IEnumerator signatures = key.GetSignatures().GetEnumerator();
            while ((curValue == SymmetricKeyAlgorithmTag.Null) && signatures.MoveNext())
            {
                PgpSignature sig = (PgpSignature)signatures.Current;
                if (sig.GetHashedSubPackets() != null && sig.GetHashedSubPackets().GetPreferredSymmetricAlgorithms() != null)
                {
                    foreach (int value in sig.GetHashedSubPackets().GetPreferredSymmetricAlgorithms())
                    {
                        if (Enum.IsDefined(typeof(SymmetricKeyAlgorithmTag), value))
                        {
                            curValue = (SymmetricKeyAlgorithmTag)value;
                            break;
                        }
                        defaultKeys.Equals(curValue);
                    }
                }
            }

            if (curValue != SymmetricKeyAlgorithmTag.Null) return curValue;

            if (key.Version == 3)
                return SymmetricKeyAlgorithmTag.Idea;
            else
                return defaultKeys;
        }

        /// <summary>
        /// Any PgpException from ExtractPrivateKey is reported as WrongPasswordStepsException,
        /// whatever its cause. Other exception types pass through unchanged.
        /// </summary>
        protected static PgpPrivateKey GetPrivateKey(PgpSecretKey secretKey, string password)
        {
            PgpPrivateKey privateKey = null;
            try
            {
                privateKey = secretKey.ExtractPrivateKey(password.ToCharArray());
            }
            catch (PgpException)
            {
                throw new WrongPasswordStepsException();
            }
            return privateKey;

        }

        /// <summary>
        /// Returns null when the bundle holds no secret key with that ID. Otherwise it unlocks the
        /// key through the overload above, which can throw WrongPasswordStepsException.
        /// </summary>
        protected static PgpPrivateKey GetPrivateKey(PgpSecretKeyRingBundle bundle, long id, char[] password)
        {
            PgpSecretKey secretKey = bundle.GetSecretKey(id);
            if (secretKey == null) return null;
            return GetPrivateKey(secretKey, new string(password));
        }

        /// <summary>
        /// Copies until Read returns 0, writing only the bytes each read returned. It neither
        /// rewinds source nor flushes dest.
        /// </summary>
        protected static void CopyStream(Stream source, Stream dest)
        {
            int bytesRead;
            byte[] bytes = new byte[BUFFER_SIZE];
            while ((bytesRead = source.Read(bytes, 0, bytes.Length)) > 0)
            {
                dest.Write(bytes, 0, bytesRead);
            }
        }

        #endregion
    }
}
