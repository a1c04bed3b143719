/*
 * Builds random passwords and two-factor tokens from lowercase letters and digits drawn from a
 * cryptographic generator, hashes passwords with SHA-256, and checks a password against strength
 * rules. Every character comes from Random, which the Make helpers scale into a letter or digit
 * code. Both generators share one alternation rule. The settings wrapper feeds portal settings
 * into the strength check and returns its list of failure messages, which is empty when the
 * password passes.
 */
using System;
using System.Collections.Generic;
using System.Text;

using System.Security.Cryptography;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Portal;

namespace TorveNor 
{
    /// <summary>
    /// Internal use only, it's a service used by password reset
    /// </summary>
    public static class PasswordUtilities
    {
        private static double Random()
        {
            byte[] bytes = new byte[8];
            RandomNumberGenerator.Fill(bytes);
            // Keeps the top 53 bits of a random 64-bit value and divides by 2^53, so the result
            // lies in [0, 1). The largest is (2^53 - 1) / 2^53 and never 1, which keeps the scaled
            // indices below 26 and 10.
            return (BitConverter.ToUInt64(bytes, 0) >> 11) / (double)(1UL << 53);
        }

        private static char MakeLetter()
        {
            // Truncating 26 * Random() gives 0 to 25, so the code runs from 'a' through 'z'; for
            // example 0.5 gives 13, which is 'n'.
            return (char)(97 + (int)(26 * Random()));
        }

        private static char MakeDigit()
        {
            // The same scaling with 10 gives '0' through '9'.
            return (char)(48 + (int)(10 * Random()));
        }

        private static char MakeRandomChar()
        {
            if (Random() > 0.5)
                return PasswordUtilities.MakeLetter();
            else
                return MakeDigit();
        }

        public static string GenerateRandomString(int minPasswordLength)
        {
            string password = "";
            // numberOfDigits counts the letters since the last digit: a digit resets it and a
            // letter raises it.
            bool previousCharacterDigit = false;
            int numberOfDigits = 0;
            // Zero falls back to 8; a negative length skips the loop and returns an empty string.
            minPasswordLength = ( minPasswordLength == 0 ) ? 8 : minPasswordLength;
            for (int i = 0; i < minPasswordLength; i++)
            {
                char nextChar;
                // The first character is always a letter, a digit is always followed by a letter,
                // and after three letters in a row a digit is forced. For example, 'abc' forces
                // the fourth character to be a digit, so no two digits are adjacent and no run of
                // letters exceeds three.
                if (i == 0)
                    nextChar = PasswordUtilities.MakeLetter();
                else if (previousCharacterDigit)
                    nextChar = PasswordUtilities.MakeLetter();
                else if (numberOfDigits > 2) 
                    nextChar = PasswordUtilities.MakeDigit();
                else 
                    nextChar = PasswordUtilities.MakeRandomChar();

                //Track for the next iteration
                if (char.IsDigit(nextChar)) {
                    numberOfDigits = 0;
                    previousCharacterDigit = true;
                } else {
                    numberOfDigits ++;
                    previousCharacterDigit = false;
                }
                password +=  nextChar.ToString();
            }
            return password;
        }

        public static string GenerateAuthenticationToken(TwoFactorAuthenticationType authenticationType, int tokenLength)
        {
            string returnToken = "";

            bool previousCharacterDigit = false;
            int numberOfDigits = 0;

            for (int i = 0; i < tokenLength; i++)
            {
                char nextChar;

                // Numeric tokens are digits only and skip the tracking. Other types follow the
                // password rule, except that the first character may also be a digit. A zero or
                // negative length yields an empty string, with no default.
                if (authenticationType == TwoFactorAuthenticationType.Numeric)
                {
                    nextChar = MakeDigit();
                }
                else
                {
                    if (i == 0)
                        nextChar = MakeRandomChar();
                    else if (previousCharacterDigit)
                        nextChar = PasswordUtilities.MakeLetter();
                    else if (numberOfDigits > 2)
                        nextChar = PasswordUtilities.MakeDigit();
                    else
                        nextChar = PasswordUtilities.MakeRandomChar();

                    //Track for the next iteration
                    if (char.IsDigit(nextChar))
                    {
                        numberOfDigits = 0;
                        previousCharacterDigit = true;
                    }
                    else
                    {
                        numberOfDigits++;
                        previousCharacterDigit = false;
                    }
                }
                returnToken += nextChar.ToString();
            }
            return returnToken;
        }
        /// <summary>
        /// Returns a base64 encoded, 256 bit hash of the password provided
        /// </summary>
        /// <param name="password"></param>
        /// <returns></returns>
        public static string GeneratePasswordHash(string password)
        {
            SHA256Managed passwordEncoder = new SHA256Managed();

            // The bytes depend on Encoding.Default, so a stored hash only matches when the same
            // encoding produced it. The 32 hash bytes become a 44-character Base64 string.
            byte[] passwordToBytes =
                Encoding.Default.GetBytes(password);

            return Convert.ToBase64String(
                passwordEncoder.ComputeHash(passwordToBytes));
        }
        public static List<string> EvaluatePasswordStrength(
            string password,
            int minLength,
            bool requireMixedCase,
            bool requireNumbers,
            bool requireLetters,
            bool requireSymbols)
        {
            List<String> messages = new List<string>();
            if (password == null)
                throw new LoggedException("Password cannot be null");

            if (password.Length < minLength)
                messages.Add("The password must be at least " + minLength.ToString() + " characters in length.");

            bool hasLower = false, hasUpper = false, hasDigit = false, hasLetter = false, hasSymbol = false;

            for (int i = 0; i < password.Length; i++)
            {
                // Stops scanning once all five flags are set, since each flag only ever moves from
                // false to true.
                if (hasUpper && hasLower && hasDigit && hasLetter && hasSymbol)
                    break;
                char c = password[i];
                if (!hasDigit)
                    hasDigit = char.IsDigit(c);
                if (!hasLetter)
                    hasLetter = char.IsLetter(c);
                // Any letter that is not lowercase counts as upper, including letters that have no
                // case.
                if (!hasUpper)
                    hasUpper = char.IsLetter(c) && char.IsLower(c) == false;
                if (!hasLower)
                    hasLower = char.IsLetter(c) && char.IsLower(c);
                // Anything that is not a letter or digit, spaces included, counts as a symbol.
                if (!hasSymbol)
                    hasSymbol = (char.IsLetterOrDigit(c) == false);
            }

            if (hasDigit == false && requireNumbers)
            {
                // When letters are required and present, missing digits are reported with the
                // combined letters-and-numbers message, and the letter check below mirrors this.
                // For example, 'abcdef' with both required gets only that combined message.
                if (requireLetters && hasLetter)
                {
                    messages.Add("The password must have both letters and numbers.");
                }
                else
                {
                    messages.Add("The password must have at least one number.");
                }
            }
            if (hasLetter == false && requireLetters)
            {
                if (requireNumbers && hasDigit)
                {
                    messages.Add("The password must have both letters and numbers.");
                }
                else
                {
                    messages.Add("The password must have at least one letter.");
                }
            }
            if (requireMixedCase)
            {
                // Mixed case is only reported when at least one letter exists, so an all-digit
                // password gets no case message.
                if (hasLetter && (hasUpper == false || hasLower == false))
                {
                    messages.Add("The password must have both upper and lower case letters.");
                }
            }
            if (requireSymbols && hasSymbol == false)
                messages.Add("The password must have at least one special symbolic character.");
            return messages;
        }

        internal static List<string> EvaluatePasswordStrengthFromSettings(string password)
        {
            PortalSettings settings = ModuleSettingsAccessor<PortalSettings>.Instance;
            // Letters are always required here; the other rules come from the portal settings
            // instance.
            return EvaluatePasswordStrength(password, settings.MinPasswordChars, settings.IsUpperLowerCase, settings.IsNumber, true, settings.IsSymbole);
        }
    }
}
