/*
 * Builds a string of the set length from characters drawn one at a time by the cryptographic
 * generator. When ExcludeSpecialCharecters is set, it rerolls symbols and punctuation until a
 * letter or digit remains. A zero or negative length gives an empty string, and Length can be
 * changed before another Generate call.
 */
using System;
using System.Security.Cryptography;

namespace TorveNor
{
   public class RandomStringGenerator
    {
        int length;
        public int Length
        {
            set { length = value; }
        }

        // by default its set to false
        public bool ExcludeSpecialCharecters { get; set; }

        public RandomStringGenerator(int length)
        {
            this.length = length;
        }
        public string Generate()
        {
            String pwd = "";
            for (int i = 0; i < length; i++)
            {
                // The upper bound 90 is exclusive, so codes run from 33 to 89.
                char c = Convert.ToChar(RandomNumberGenerator.GetInt32(33, 90));
                if (ExcludeSpecialCharecters)
                {
                    while (Char.IsSymbol(c) || Char.IsPunctuation(c))
                    {
                       // generate again, in off case of special charector gets generated again
                        c = Convert.ToChar(RandomNumberGenerator.GetInt32(33, 90));
                    }

                }
                pwd += c.ToString();
            }
            return pwd;
        }
    }
}
