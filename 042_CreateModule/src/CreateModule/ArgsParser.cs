/*
 * Turns a raw argument array into named options: each token starting with "-" opens a new option,
 * and the following non-empty tokens become its values until the next dash token. For example,
 * "-version 1.2 -refmodules a b" yields "-version" with ["1.2"] and "-refmodules" with ["a", "b"].
 * Tokens before the first dash are dropped, and repeated names produce separate entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor;


namespace CreateModule
{
	internal static class ArgsParser
	{
		public static Option[] ParseArgs(string[] args)
		{
			List<Option> result = new List<Option>();

			int index = 0;
			List<string> currentArgs = new List<string>();
			string currentArg = null;

			while (index < args.Length)
			{
				if (args[index].StartsWith("-"))
				{
                    // if we reached a new argument, then make sure to add
                    // to the end values of the current completed argument.
					if (currentArg != null)
					{
						// ToArray copies the values here, so the Clear below cannot empty an
						// option already added.
						result.Add(new Option(currentArg, currentArgs.ToArray()));
					}

					currentArgs.Clear();
					currentArg = args[index];
				}
				else
				{
					// Empty tokens are skipped, so "-x" followed by "" gets no values and HasValue
					// is false.
					if (!string.IsNullOrEmpty(args[index]))
						currentArgs.Add(args[index]);
				}

				index++;
			}

			// The last option has no later dash token to close it, so it is added after the loop.
			if (currentArg != null)
				result.Add(new Option(currentArg, currentArgs.ToArray()));

			return result.ToArray();
		}
	}

	internal class Option
	{
		private readonly string name;
		private readonly string[] values;

		public string Name
		{
			get { return name; }
		}

		public string[] Values
		{
			get { return values; }
		}

		public bool HasValue
		{
			get { return values != null && values.Length > 0; }
		}

		public Option(string name) : this( name, null )
		{
			
		}

		public Option(string name, string[] values)
		{
			this.name = name;
			this.values = values;
		}
	}

}
