namespace TorveNor.Data.ORMapper
{
    using System;

    using TorveNor.Data.ORMapper.DatabaseDrivers;
    using System.Collections.Generic;
    using System.Linq;
    using System.Data;
    using System.Runtime.Serialization;
    using System.Threading;

    /// <summary>
    /// Condition to search the full text of a table.
    /// To simplify creation of search strings from user input use CreateFiltersFromText and use the outputs
    /// objects as your TableQuery WHERE conditions. This method parses the user input into an array of 
    /// many FullTextContainsWhereConditions. You can override this method and retain the other parsing capabilities
    /// to enforce filters from your search string.
    /// </summary>
    [Serializable()]
    [DataContract()]
    public class FullTextContainsWhereCondition : WhereCondition 
    {
        protected string aliasName;
        /// <summary>
        /// The default "*" searches every full-text indexed column.
        /// </summary>
        protected string fieldName = "*";
        private string searchTextValue;
        /// <summary>
        /// Prefix of the parameter name; each condition appends its own number so several
        /// conditions can bind to one command.
        /// </summary>
        private const string TEXT_CONTAINS_PARAM_NAME = "@TEXT_CONTAINS_PARAM";
        private static int paramCounter;
        [NonSerialized]
        private string paramName;

        private string GetParamName()
        {
            if (paramName == null)
            {
                paramName = TEXT_CONTAINS_PARAM_NAME + Interlocked.Increment(ref paramCounter);
            }
            return paramName;
        }

        private string[] words;
        private bool any = false;

        /// <summary>
        /// Basic constructor (could search all columns)
        /// </summary>
        /// <param name="words"></param>
        /// <param name="any"></param>
        public FullTextContainsWhereCondition(string[] words, bool any)
        {
            this.words = words;
            this.any = any;
        }

        /// <summary>
        /// Constructor to use to be more specific in which columns to search
        /// </summary>
        /// <param name="aliasName"></param>
        /// <param name="fieldName"></param>
        /// <param name="words"></param>
        /// <param name="any"></param>
        public FullTextContainsWhereCondition(string aliasName, string fieldName, string[] words, bool any)
        {
            this.aliasName = aliasName;
            this.fieldName = fieldName;
            this.words = words;
            this.any = any;
        }

        /// <summary>
        /// The alias for the column to search
        /// </summary>
        public string AliasName {
            get {
                return aliasName;
            }
            set {
                aliasName = value;
            }
        }

        /// <summary>
        /// The column to search query on
        /// </summary>
        public string FieldName
        {
            get
            {
                return fieldName;
            }
            set
            {
                fieldName = value;
            }
        }

        /// <summary>
        /// The words to search for
        /// </summary>
        public String[] Words {
            get {
                return words;
            }
            set {
                words = value;
            }
        }

        /// <summary>
        /// Whether we should find 'any' or 'all' of the words listed
        /// </summary>
        public bool Any
        {
            get
            {
                return any;
            }
            set
            {
                any = value;
            }
        }

        #region Methods

        public override string GetWhereString(IORMDatabaseInterface driver, ORMCommandSequence sequence)
        {
            // Put words into arrays
            List<string> andArray = new List<string>();
            bool hasConnectors = false;
            // A null word list is treated as empty, which gives an empty search text.
            foreach(string word in (words ?? new String[]{})) 
            {
                string currentWord = word;
                // Remove special characters that conflict with the full-text query syntax
                currentWord = currentWord.Replace("'", "''").Replace("\"", "").Replace("(", "").Replace(")", "").Replace("!", "").Replace("|", "");

                // If we DO have spaces or keywords, we should surround it in quotes.
                if (currentWord.Contains(" ") || currentWord.ToLower().Equals("and") || currentWord.ToLower().Equals("near") || 
                    currentWord.ToLower().Equals("or") || currentWord.ToLower().Equals("not"))
                {
                    // Can't have unclosed quotes
                    if (!currentWord.StartsWith("\""))
                    {
                        currentWord = "\"" + currentWord;
                    }
                    if (!currentWord.EndsWith("\""))
                    {
                        currentWord = currentWord + "\"";
                    }
                }
                // A word with "&" switches the whole search to one quoted phrase built from the
                // raw words below.
                if (currentWord.Contains('&'))
                {
                    hasConnectors = true;
                }
                // Words not already quoted get quotes; for example, cat becomes "\"cat\"".
                if (!currentWord.StartsWith("\""))
                {
                    andArray.Add("\"" + currentWord + "\"");
                }
                else
                {
                    andArray.Add(currentWord);
                }
            }
            // set field name
            string aliasPart = AliasName;
            if (aliasPart != null)
            {
                aliasPart += ".";
            }
            // This qualified name is computed but not used; the returned text uses fieldName
            // alone.
            string finalFieldName = aliasPart != null ? aliasPart + (fieldName ?? "*") : (fieldName ?? "*");
            // Set search values
            if (hasConnectors)
            {
                // Join the words including their connectors with spaces.
                string allString = String.Join(" ", words ?? new String[]{}).Replace("'", "''").Replace("\"", "").Replace("(", "").Replace(")", "").Replace("!", "").Replace("|", "");
                if (allString.StartsWith("&"))
                {
                    // Drops one leading "&" and all trailing ones so the phrase does not start or
                    // end with a connector.
                    allString = allString.Substring(1);
                }
                if (allString.EndsWith("&"))
                {
                    allString = allString.TrimEnd('&');
                }
                searchTextValue = "\"" + allString + "\"";
            }
            else if (any)
            {
                // With words a and b this gives "\"a\" or \"b\""; the else branch gives "\"a\" and
                // \"b\"".
                searchTextValue = string.Join(" or ", andArray.ToArray());
            }
            else
            {
                searchTextValue = string.Join(" and ", andArray.ToArray());
            }
            // The search text is only known after this call, so ApplyValuesToCommand must run
            // afterwards.
            return "Contains(" + fieldName + "," + GetParamName() + ")";
        }

        /// <summary>
        /// Applies template values to the command given. Used to handle parameterization (use only the same WhereSet for one command). Commands with hard coded SQL in command text do not get applied
        /// </summary>
        /// <param name="command">Command.</param>
        /// <param name="driver">Driver.</param>
        public override void ApplyValuesToCommand(IDbCommand command, IORMDatabaseInterface driver, ORMCommandSequence sequence)
        {
            // Binds the text made by the last GetWhereString call; before that call it is null.
            IDataParameter sp = ORMHelper.BuildParameter(command, GetParamName(), "" + string.Format("{0}", ORMHelper.GetDbParamValue(searchTextValue)) + "", driver);
            command.Parameters.Add(sp);
        }
        #endregion

        #region Serialization Support

        /// <summary>
        /// Private default constructor to be used in serializing techniques 
        /// (we do not want the developer to use it since it doesnt supply all the information).
        /// </summary>
        private FullTextContainsWhereCondition()
        {
        }

        #endregion

        /// <summary>
        /// Helper static method - pass in the text (as might be provided in a basic search box)
        /// and get back any matching TableQueryWhereConditions that could be used to 
        /// search a table. This method tries to safely handle contains and quotes.
        /// It also supports options typed into the text (search:, type:, -any, -all).
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static FullTextContainsWhereCondition[] CreateFiltersFromText(string text)
        {
            List<FullTextContainsWhereCondition> returnValue = new List<FullTextContainsWhereCondition>();

            // The first condition holds the search words; options in the text change its fields
            // and "type:" adds further conditions.
            FullTextContainsWhereCondition firstCondition = new FullTextContainsWhereCondition(null, false);
            // Start off w/ default which is name/description only on app entity
            firstCondition.fieldName = "(entity.entity_name, entity.search_contents)";
            returnValue.Add(firstCondition);
            
            List<string> searchFields = new List<string>();
            string currentQuotes = null;
            // Splitting on spaces lets a quoted phrase span several pieces; they are rejoined
            // below until one ends in a quote.
            foreach (string wordOrSpace in text.Split(' '))
            {
                if (!String.IsNullOrWhiteSpace(wordOrSpace))
                {
                    string word = wordOrSpace;
                    // Brackets and parentheses are removed before option checks, so "(-any)" still
                    // counts as an option.
                    if (word.Contains("["))
                        word = word.Replace("[", "");
                    if (word.Contains("]"))
                        word = word.Replace("]", "");
                    if (word.Contains("("))
                        word = word.Replace("(", "");
                    if (word.Contains(")"))
                        word = word.Replace(")", "");
                    if (word.ToLower().Equals("-any") || word.ToLower().Equals("-or"))
                    {
                        firstCondition.any = true;
                    }
                    else if (word.ToLower().Equals("-all") || word.ToLower().Equals("-and"))
                    {
                        firstCondition.any = false;
                    }
                    else if (word.ToLower().StartsWith("search:"))
                    {
                        String searchField = word.ToLower().Replace("search:", "");
                        if (searchField.ToLower().Equals("name"))
                        {
                            firstCondition.fieldName = "entity.entity_name";
                        }
                        else if (searchField.ToLower().Equals("description"))
                        {
                            firstCondition.fieldName = "entity.entity_description";
                        }
                        else if (searchField.ToLower().Equals("contents"))
                        {
                            firstCondition.fieldName = "search_contents";
                        }
                        else if (searchField.ToLower().Equals("*") || searchField.ToLower().Equals("all"))
                        {
                            firstCondition.fieldName = "*";
                        }
                        else
                        {
                            // An unknown search: target stops the whole parse rather than being
                            // ignored.
                            throw new BusinessRuleException("type must be: name, description, contents, all or *");
                        }
                    }
                    else if (word.ToLower().StartsWith("type:"))
                    {
                        var type = word.ToLower().Replace("type:", "");
                        // Each type: option adds a separate condition, so several types must all
                        // match.
                        FullTextContainsWhereCondition typeCondition = new FullTextContainsWhereCondition("entity", "entity_type_short_name", new string[] { type }, false);
                        returnValue.Add(typeCondition);
                    }

                    else
                    {
                        // Inside an open quote, words are appended until one ends with a quote,
                        // which closes the phrase.
                        if(currentQuotes != null)
                        {
                            currentQuotes = currentQuotes + " " + word;
                            if (word.EndsWith("\""))
                            {
                                searchFields.Add(currentQuotes);
                                currentQuotes = null;
                            }
                            continue;
                        }
                        if (word.StartsWith("\""))
                        {
                            if (word.Length > 1 && word.EndsWith("\""))
                            {
                                searchFields.Add(word);
                            }
                            else
                            {
                                currentQuotes = word;
                            }
                        }
                        else
                        {
                            searchFields.Add(word);
                        }
                    }
                }
            }
            // An unclosed quote still counts as a phrase, so trailing text is not lost.
            if(currentQuotes != null)
            {
                searchFields.Add(currentQuotes);
            }
            // Only options and no words turn off the whole filter, including any type: conditions.
            if (searchFields.Count == 0)
            {
                // By returning 0 length array it should disable filter
                return new FullTextContainsWhereCondition[0];
            }
            firstCondition.words = searchFields.ToArray();
            return returnValue.ToArray();
        }
    }
}
