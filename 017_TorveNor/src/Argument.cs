/*
 * Turns a command-line string array into name/value pairs: each token starting with "-" names an
 * argument, and the tokens after it up to the next dash token form its value. ParseArgs builds the
 * array, and GetArg then finds an entry by name. Tokens that do not follow a flag produce no entry
 * of their own.
 */
using System;
using System.Text;
using System.Collections;

namespace TorveNor
{
    public class Argument
    {
        private string name;
        private string val;

        public Argument(string name, string val)
        {
            this.name = name;
            this.val = val;
        }

        public Argument()
        {
        }

        public string Name
        {
            get
            {
                return this.name;
            }

            set
            {
                this.name = value;
            }
        }

        public string Val
        {
            get
            {
                if (this.val != null)
                {
                    // ParseArgs leaves a trailing space after every joined token, and trimming
                    // here removes it, so a value of "a.config " reads back as "a.config".
                    return this.val.Trim();
                }

                return this.val;
            }

            set
            {
                this.val = value;
            }
        }

        /// <example>
        /// Argument[] preparedArguments = Argument.ParseArgs(args);
        /// Argument arg = Argument.GetArg("settings", preparedArguments);
        /// if (arg == null) {
        /// 	settingsLocation = "Settings.config";
        /// }
        /// else {
        ///		settingsLocation = arg.Val;
        /// }
        /// </example>
        public static Argument[] ParseArgs(string[] args)
        {
            // Null or empty input returns an empty array rather than null, so callers can pass the
            // result straight to GetArg.
            if (args == null || args.Length == 0)
            {
                return new Argument[0];
            }

            ArrayList output = new ArrayList();
            // i follows the position of arg so the inner loop can start scanning at the token
            // right after the flag.
            int i = 0;
            foreach (string arg in args)
            {
                if (arg.StartsWith("-"))
                {
                    string argName = null;
                    string argVal = null;

                    // We found an argument
                    argName = arg.Substring(1);
                    // The value starts empty, so a flag that is the last token, or that is
                    // followed directly by another flag, gets "" rather than null.
                    argVal = "";

                    // Now get the value
                    if (args.Length > i + 1)
                    {
                        StringBuilder val = new StringBuilder();
                        // Example: {"-settings", "a.config", "b", "-v"} gives settings = "a.config
                        // b " (Val returns "a.config b") and v = "".
                        for (int j = i + 1; j < args.Length; j++)
                        {
                            if (args[j].StartsWith("-"))
                            {
                                break;
                            }

                            val.Append(args[j]);
                            val.Append(" ");
                        }

                        argVal = val.ToString();
                    }

                    output.Add(new Argument(argName, argVal));
                }

                i++;
            }

            return (Argument[])output.ToArray(typeof(Argument));
        }

        public static Argument GetArg(string name, Argument[] arguments)
        {
            if (arguments == null)
            {
                return null;
            }

            foreach (Argument arg in arguments)
            {
                // The match is case-sensitive, and the first entry wins when the same name appears
                // more than once.
                if (arg.Name.Equals(name))
                {
                    return arg;
                }
            }

            return null;
        }
    }
}
