// Stand-in for ComponentOne's C1SpellChecker: a spell checker over a word list loaded from a stream
namespace C1.Silverlight.SpellChecker
{
    using System;
    using System.Collections.Generic;
    using System.IO;

    public class C1SpellChecker
    {
        public C1SpellChecker()
        {
            this.MainDictionary = new SpellDictionary();
        }

        public SpellDictionary MainDictionary { get; private set; }
    }

    /// <summary>
    /// A word list: one word a line.
    /// </summary>
    public class SpellDictionary
    {
        private readonly HashSet<string> words = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public void Load(Stream stream)
        {
            if (stream == null)
                throw new ArgumentNullException("stream");
            using (StreamReader reader = new StreamReader(stream))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                    if (line.Trim().Length > 0)
                        this.words.Add(line.Trim());
            }
        }
    }
}
