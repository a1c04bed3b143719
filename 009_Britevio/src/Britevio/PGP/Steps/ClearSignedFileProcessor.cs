using Org.BouncyCastle.Bcpg;
using Org.BouncyCastle.Bcpg.OpenPgp;
using Org.BouncyCastle.Utilities.IO;
using System;
using System.IO;
using System.Text;

namespace Britevio.PGP.Steps
{
    /// <summary>
    /// Produces and checks cleartext-signed armored output, where the text stays readable and the
    /// signature block follows it.
    /// </summary>
    class ClearSignedFileProcessor : Processor
    {
        /**
         * Read the input stream on a line by line basis.
         * Reads one byte past the end of the line.
         *
         * @param bOut                  Output stream where the line is written.
         * @param fIn                   Input stream to read data from.
         * @return                      The first byte of the next line, or -1 at the end of the input.
         */

        private static int ReadInputLine(MemoryStream bOut, Stream fIn)
        {
            // Clears the reused buffer so it holds only the line being read, line ending included.
            bOut.Position = 0;
            bOut.SetLength(0);
            int ch;
            // The loop ends on the first CR or LF, so a line keeps its own line ending.
            while ((ch = fIn.ReadByte()) >= 0)
            {
                bOut.WriteByte((byte)ch);
                if (ch == '\r' || ch == '\n')
                {
                    return ReadPassedEol(bOut, ch, fIn);
                }
            }
            // Input ended without a line ending, so the last line is already in bOut.
            return -1;
        }

        /*
        * Read the input stream on a line by line basis,
        * starting with a byte that was already read.
        *
        * @param bOut              Output stream where the line is written.
        * @param lookAhead         The byte already read from the input stream.
        * @param fIn               Input stream to read data from.
        * @return                  The first byte of the next line, or -1 at the end of the input.
        */

        private static int ReadInputLine(MemoryStream bOut, int lookAhead, Stream fIn)
        {
            // The caller passes the byte that ReadPassedEol read past the previous line ending,
            // and that byte starts this line.
            bOut.Position = 0;
            bOut.SetLength(0);
            int ch = lookAhead;
            do
            {
                bOut.WriteByte((byte)ch);

                if (ch == '\r' || ch == '\n')
                {
                    lookAhead = ReadPassedEol(bOut, ch, fIn);
                    break;
                }
            } while ((ch = fIn.ReadByte()) >= 0);

            // Hitting end of input without a line ending means there is no next line to report.
            if (ch < 0) { lookAhead = -1; }

            return lookAhead;
        }

        /// <summary>
        /// Treats CR LF as one line ending by also taking the LF. A lone CR or LF ends the line on
        /// its own. Always reads one byte beyond the ending.
        /// </summary>
        private static int ReadPassedEol(MemoryStream bOut, int lastCh, Stream fIn)
        {
            int lookAhead = fIn.ReadByte();
            if (lastCh == '\r' && lookAhead == '\n')
            {
                bOut.WriteByte((byte)lookAhead);
                lookAhead = fIn.ReadByte();
            }

            return lookAhead;
        }

        /// <summary>
        /// Hashes the line without trailing spaces, tabs or line-ending bytes. A line made only of
        /// these adds nothing to the hash.
        /// </summary>
        private static void ProcessLine(PgpSignature sig, byte[] line)
        {
            int length = GetLengthWithoutWhiteSpace(line);
            if (length > 0)
            {
                sig.Update(line, 0, length);
            }
        }

        /// <summary>
        /// The signature covers the trimmed line, but the armored output gets the line exactly as
        /// read, trailing white space and line ending included.
        /// </summary>
        private static void ProcessLine(Stream aOut, PgpSignatureGenerator sGen, byte[] line)
        {
            int length = GetLengthWithoutWhiteSpace(line);
            if (length > 0)
            {
                sGen.Update(line, 0, length);
            }

            aOut.Write(line, 0, line.Length);
        }

        /// <summary>
        /// Returns the index after the last byte that is not white space. For "ab \r\n" this is 2,
        /// and a line that is all white space gives 0.
        /// </summary>
        private static int GetLengthWithoutWhiteSpace(byte[] line)
        {
            int end = line.Length - 1;

            while (end >= 0 && IsWhiteSpace(line[end]))
            {
                end--;
            }

            return end + 1;
        }

        private static bool IsWhiteSpace(byte b)
        {
            return b == '\r' || b == '\n' || b == '\t' || b == ' ';
        }

        private static bool EndsWithLineEnding(MemoryStream bOut)
        {
            byte[] line = bOut.ToArray();
            return line.Length > 0 && (line[line.Length - 1] == '\r' || line[line.Length - 1] == '\n');
        }

        private static int GetLengthWithoutSeparatorOrTrailingWhitespace(byte[] line)
        {
            int end = line.Length - 1;

            while (end >= 0 && IsWhiteSpace(line[end]))
            {
                end--;
            }

            return end + 1;
        }

        private byte[] GetNewLineBuffer()
        {
            string lineSep = Environment.NewLine;
            byte[] NL_BUF = new byte[lineSep.Length];
            for (int i = 0; i != NL_BUF.Length; i++)
            {
                NL_BUF[i] = (byte)lineSep[i];
            }

            return NL_BUF;
        }

        /// <summary>
        /// Returns false, without reading a signature, when the armored input does not begin with a
        /// cleartext section.
        /// </summary>
        internal static bool VerifyFile(Stream aIn, Stream keyIn)
        {
            ArmoredInputStream aArmIn = (ArmoredInputStream)PgpUtilities.GetDecoderStream(aIn);
            return aArmIn.IsClearText() && VerifyFile(aArmIn, keyIn);
        }

        internal static bool VerifyFile(ArmoredInputStream aIn, Stream keyIn)
        {
            // Rebuilds the signed text with each line trimmed and ended by the local separator, so
            // the second pass can split it into lines again.
            MemoryStream aOut = new MemoryStream(BUFFER_SIZE);
            //
            // write out signed section using the local line separator.
            // note: trailing white space needs to be removed from the end of
            // each line RFC 4880 Section 7.1
            //
            MemoryStream lineOut = new MemoryStream();
            int lookAhead = ReadInputLine(lineOut, aIn);
            byte[] lineSep = LineSeparator;
            byte[] line = lineOut.ToArray();
            aOut.Write(line, 0, GetLengthWithoutSeparatorOrTrailingWhitespace(line));
            aOut.Write(lineSep, 0, lineSep.Length);
            // IsClearText turns false once the armor reaches the signature block, and that ends
            // the text section.
            if (lookAhead != -1 && aIn.IsClearText())
            {
                do
                {
                    lookAhead = ReadInputLine(lineOut, lookAhead, aIn);
                    line = lineOut.ToArray();
                    aOut.Write(line, 0, GetLengthWithoutSeparatorOrTrailingWhitespace(line));
                    aOut.Write(lineSep, 0, lineSep.Length);
                }
                while (lookAhead != -1 && aIn.IsClearText());
            }
            // What follows the cleartext is expected to be a signature list. Any other packet
            // makes the cast throw.
            PgpObjectFactory pgpFact = new PgpObjectFactory(aIn);
            PgpSignatureList p3 = (PgpSignatureList)pgpFact.NextPgpObject();
            PgpSignature sig = null;
            PgpPublicKey key = null;
            // Stops at the first signature whose key ID is found in the given key ring.
            for (int i = 0; i != p3.Count; i++)
            {
                sig = p3[i];
                key = GetPgpPublicKey(keyIn, sig.KeyId);
                if (key != null) { break; }
            }
            if (key == null)
            {
                throw new Exceptions.WrongPublicKeyStepsException();
            }
            sig.InitVerify(key);
            // Second pass over the rebuilt text. Lines are joined with CR LF in the hash whatever
            // the local separator is, because canonical text signatures hash CR LF line endings.
            Stream sigIn = new MemoryStream(aOut.ToArray(), 0, (int)aOut.Length);
            lookAhead = ReadInputLine(lineOut, sigIn);
            ProcessLine(sig, lineOut.ToArray());
            if (lookAhead != -1)
            {
                do
                {
                    lookAhead = ReadInputLine(lineOut, lookAhead, sigIn);
                    // The separator goes in before each line after the first, so the last line
                    // adds no trailing CR LF to the hash.
                    sig.Update((byte)'\r');
                    sig.Update((byte)'\n');
                    ProcessLine(sig, lineOut.ToArray());
                }
                while (lookAhead != -1);
            }
            return sig.Verify();
        }

        /// <summary>
        /// A new array on every read, holding the ASCII bytes of the platform line ending: CR LF on
        /// Windows, LF elsewhere.
        /// </summary>
        static byte[] LineSeparator
        {
            get
            {
                return Encoding.ASCII.GetBytes(Environment.NewLine);
            }
        }

        /// <summary>
        /// Signs with the first signing-capable secret key in keyIn. A wrong password surfaces as
        /// WrongPasswordStepsException.
        /// </summary>
        internal static void ClearSignStream(Stream dataStream, Stream keyIn, string privateKeyPassword,
            HashAlgorithmTag digest, Stream outputStream)
        {
            PgpSecretKey pgpSec = GetPgpSecretKey(keyIn);
            PgpPrivateKey pgpPrivKey = GetPrivateKey(pgpSec, privateKeyPassword);
            PgpSignatureGenerator sGen = new PgpSignatureGenerator(pgpSec.PublicKey.Algorithm, digest);
            PgpSignatureSubpacketGenerator spGen = new PgpSignatureSubpacketGenerator();
            // A canonical text signature, so the hash has to see CR LF between lines. The loop
            // below feeds that explicitly.
            sGen.InitSign(PgpSignature.CanonicalTextDocument, pgpPrivKey);

            // Only the first user ID, if the key has one, goes in as a hashed signer-user-ID
            // subpacket. With no user ID no hashed subpackets are set.
            System.Collections.IEnumerator enumerator = pgpSec.PublicKey.GetUserIds().GetEnumerator();
            if (enumerator.MoveNext())
            {
                spGen.SetSignerUserId(false, (string)enumerator.Current);
                sGen.SetHashedSubpackets(spGen.Generate());
            }

            ArmoredOutputStream aOut = new ArmoredOutputStream(outputStream);

            // The armor header names the digest, and a verifier needs it to pick the hash for the
            // text.
            aOut.BeginClearText(digest);

            //
            // note: trailing white space needs to be removed from the end of
            // each line for signature calculation RFC 4880 Section 7.1 
            //
            MemoryStream lineOut = new MemoryStream();
            int lookAhead = ReadInputLine(lineOut, dataStream);

            ProcessLine(aOut, sGen, lineOut.ToArray());

            if (lookAhead != -1)
            {
                do
                {
                    lookAhead = ReadInputLine(lineOut, lookAhead, dataStream);

                    // CR LF goes into the hash between lines, never after the last, matching the
                    // join used in VerifyFile.
                    sGen.Update((byte)'\r');
                    sGen.Update((byte)'\n');

                    ProcessLine(aOut, sGen, lineOut.ToArray());
                }
                while (lookAhead != -1);
            }
            else if (!EndsWithLineEnding(lineOut))
            {
                // With a single line the output gets an extra CR, and the LF below then completes
                // a CR LF ending.
                aOut.Write(new byte[] { (byte)'\r' });
            }
            // Ends the text section on a fresh line before the armor writes the signature header,
            // unless the last line already ends with a line ending.
            if (!EndsWithLineEnding(lineOut))
            {
                aOut.Write(new byte[] { (byte)'\n' });
            }

            aOut.EndClearText();

            // The encoded signature goes through the same armored stream, so it lands in the
            // signature block after the cleartext.
            BcpgOutputStream bOut = new BcpgOutputStream(aOut);
            sGen.Generate().Encode(bOut);
            // Closing the armored stream writes the armor footer. The caller's output is
            // incomplete before this.
            aOut.Close();
        }
    }
}
