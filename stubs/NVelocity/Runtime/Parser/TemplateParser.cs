// Stand-in for NVelocity (not served): reads Velocity template text into TemplateNode trees.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace NVelocity.Runtime.Parser
{
	internal class TemplateParser
	{
		private static readonly HashSet<string> BlockEnds = new HashSet<string> { "end", "else", "elseif" };

		private readonly string s;
		private readonly string name;
		private int pos;
		// the condition read with the #elseif that ended the last block
		private Expr elseIfCondition;

		internal TemplateParser(string text, string name)
		{
			this.s = text ?? string.Empty;
			this.name = name;
		}

		internal TemplateNode Parse()
		{
			TemplateNode root = new TemplateNode(NodeKind.Block);
			string end = ParseBlock(root.Children);
			if (end != null)
				throw Error("#" + end + " without an opening directive");
			return root;
		}

		private Exception Error(string message)
		{
			int line = 1, col = 1;
			for (int i = 0; i < pos && i < s.Length; i++)
			{
				if (s[i] == '\n') { line++; col = 1; }
				else col++;
			}
			// Syntax errors surface as InvalidOperationException in this stub, where NVelocity
			// reports them as ParseErrorException.
			return new InvalidOperationException(string.Format(CultureInfo.InvariantCulture,
				"Template '{0}': {1} at line {2}, column {3}", name, message, line, col));
		}

		private char Peek(int offset)
		{
			int i = pos + offset;
			return i < s.Length ? s[i] : '\0';
		}

		private static bool IsIdStart(char c)
		{
			return char.IsLetter(c) || c == '_';
		}

		private static bool IsIdChar(char c)
		{
			return char.IsLetterOrDigit(c) || c == '_';
		}

		private static void Flush(StringBuilder text, List<TemplateNode> nodes)
		{
			if (text.Length == 0)
				return;
			TemplateNode node = new TemplateNode(NodeKind.Text);
			node.Text = text.ToString();
			nodes.Add(node);
			text.Clear();
		}

		// True when only spaces or tabs stand between the start of the line and index.
		private bool LineBlankBefore(int index)
		{
			for (int i = index - 1; i >= 0; i--)
			{
				char c = s[i];
				if (c == '\n')
					return true;
				if (c != ' ' && c != '\t')
					return false;
			}
			return true;
		}

		// A directive alone on its line takes the line with it: its indent and its line break.
		private void GobbleLine(bool blankBefore, StringBuilder text)
		{
			if (!blankBefore)
				return;
			int p = pos;
			while (p < s.Length && (s[p] == ' ' || s[p] == '\t'))
				p++;
			if (p < s.Length && s[p] == '\r' && p + 1 < s.Length && s[p + 1] == '\n')
				p += 2;
			else if (p < s.Length && s[p] == '\n')
				p++;
			else if (p < s.Length)
				return;
			int len = text.Length;
			while (len > 0 && (text[len - 1] == ' ' || text[len - 1] == '\t'))
				len--;
			text.Length = len;
			pos = p;
		}

		// Reads nodes until the end of the text (returns null) or a #end, #else or #elseif (returns its name).
		private string ParseBlock(List<TemplateNode> nodes)
		{
			StringBuilder text = new StringBuilder();
			while (pos < s.Length)
			{
				char c = s[pos];
				// A backslash before $ or # always gives the bare character here, whether or not
				// the reference is defined, while Velocity keeps the backslash of \$x when $x has
				// no value.
				if (c == '\\' && (Peek(1) == '$' || Peek(1) == '#'))
				{
					text.Append(Peek(1));
					pos += 2;
					continue;
				}
				if (c == '#')
				{
					if (Peek(1) == '#')
					{
						bool blank = LineBlankBefore(pos);
						while (pos < s.Length && s[pos] != '\n')
							pos++;
						if (pos < s.Length)
							pos++;
						if (blank)
						{
							int len = text.Length;
							while (len > 0 && (text[len - 1] == ' ' || text[len - 1] == '\t'))
								len--;
							text.Length = len;
						}
						else
						{
							text.Append('\n');
						}
						continue;
					}
					if (Peek(1) == '*')
					{
						int close = s.IndexOf("*#", pos + 2, StringComparison.Ordinal);
						pos = close < 0 ? s.Length : close + 2;
						continue;
					}
					if (Peek(1) == '[' && Peek(2) == '[')
					{
						int close = s.IndexOf("]]#", pos + 3, StringComparison.Ordinal);
						if (close < 0)
							throw Error("unclosed #[[");
						text.Append(s, pos + 3, close - pos - 3);
						pos = close + 3;
						continue;
					}
					string ended;
					if (TryParseDirective(nodes, text, out ended))
					{
						if (ended != null)
						{
							Flush(text, nodes);
							return ended;
						}
						continue;
					}
					text.Append('#');
					pos++;
					continue;
				}
				if (c == '$')
				{
					int start = pos;
					Reference reference;
					bool quiet;
					if (TryParseReference(out reference, out quiet))
					{
						Flush(text, nodes);
						TemplateNode node = new TemplateNode(NodeKind.Reference);
						node.Expression = new Expr { Kind = ExprKind.Reference, Ref = reference };
						node.Quiet = quiet;
						node.Text = s.Substring(start, pos - start);
						nodes.Add(node);
						continue;
					}
					text.Append('$');
					pos++;
					continue;
				}
				text.Append(c);
				pos++;
			}
			Flush(text, nodes);
			return null;
		}

		private bool TryParseDirective(List<TemplateNode> nodes, StringBuilder text, out string ended)
		{
			ended = null;
			int start = pos;
			int p = pos + 1;
			bool braced = false;
			if (p < s.Length && s[p] == '{')
			{
				braced = true;
				p++;
			}
			if (p >= s.Length || !IsIdStart(s[p]))
				return false;
			int idStart = p;
			while (p < s.Length && IsIdChar(s[p]))
				p++;
			string directive = s.Substring(idStart, p - idStart);
			if (braced)
			{
				if (p >= s.Length || s[p] != '}')
					return false;
				p++;
			}
			// directives with arguments need their '(' (else the text is plain, like C#'s #if DEBUG)
			int q = p;
			while (q < s.Length && (s[q] == ' ' || s[q] == '\t'))
				q++;
			bool hasArgs = q < s.Length && s[q] == '(';
			bool blank = LineBlankBefore(start);

			switch (directive)
			{
				case "end":
				case "else":
				case "stop":
				case "break":
					pos = p;
					if (directive == "stop" || directive == "break")
					{
						GobbleLine(blank, text);
						Flush(text, nodes);
						nodes.Add(new TemplateNode(directive == "stop" ? NodeKind.Stop : NodeKind.Break));
						return true;
					}
					GobbleLine(blank, text);
					ended = directive;
					return true;
				case "elseif":
					if (!hasArgs)
						return false;
					pos = q + 1;
					elseIfCondition = ParseExpression();
					Expect(')');
					GobbleLine(blank, text);
					ended = directive;
					return true;
				case "set":
				{
					if (!hasArgs)
						return false;
					pos = q + 1;
					SkipWhitespace();
					Reference target;
					bool quiet;
					if (!TryParseReference(out target, out quiet))
						throw Error("#set needs a reference");
					SkipWhitespace();
					Expect('=');
					Expr value = ParseExpression();
					Expect(')');
					GobbleLine(blank, text);
					Flush(text, nodes);
					TemplateNode node = new TemplateNode(NodeKind.Set);
					node.Expression = value;
					node.Arguments.Add(new Expr { Kind = ExprKind.Reference, Ref = target });
					nodes.Add(node);
					return true;
				}
				case "if":
				{
					if (!hasArgs)
						return false;
					pos = q + 1;
					Expr condition = ParseExpression();
					Expect(')');
					GobbleLine(blank, text);
					Flush(text, nodes);
					TemplateNode node = new TemplateNode(NodeKind.If);
					while (true)
					{
						TemplateNode body = new TemplateNode(NodeKind.Block);
						string end = ParseBlock(body.Children);
						node.Conditions.Add(condition);
						node.Branches.Add(body);
						if (end == null)
							throw Error("#if without #end");
						if (end == "end")
							break;
						if (end == "elseif")
						{
							condition = elseIfCondition;
							continue;
						}
						// #else: the last branch
						condition = null;
						TemplateNode elseBody = new TemplateNode(NodeKind.Block);
						end = ParseBlock(elseBody.Children);
						if (end != "end")
							throw Error("#else without #end");
						node.Conditions.Add(null);
						node.Branches.Add(elseBody);
						break;
					}
					nodes.Add(node);
					return true;
				}
				case "foreach":
				{
					if (!hasArgs)
						return false;
					pos = q + 1;
					SkipWhitespace();
					Reference variable;
					bool quiet;
					if (!TryParseReference(out variable, out quiet) || variable.Parts.Count > 0)
						throw Error("#foreach needs a variable");
					SkipWhitespace();
					if (string.Compare(s, pos, "in", 0, 2, StringComparison.Ordinal) != 0)
						throw Error("#foreach needs 'in'");
					pos += 2;
					Expr list = ParseExpression();
					Expect(')');
					GobbleLine(blank, text);
					Flush(text, nodes);
					TemplateNode node = new TemplateNode(NodeKind.Foreach);
					node.Name = variable.Root;
					node.Expression = list;
					string end = ParseBlock(node.Children);
					if (end != "end")
						throw Error("#foreach without #end");
					nodes.Add(node);
					return true;
				}
				case "macro":
				{
					if (!hasArgs)
						return false;
					pos = q + 1;
					SkipWhitespace();
					int nameStart = pos;
					while (pos < s.Length && (IsIdChar(s[pos]) || s[pos] == '-'))
						pos++;
					TemplateNode node = new TemplateNode(NodeKind.Macro);
					node.Name = s.Substring(nameStart, pos - nameStart);
					if (node.Name.Length == 0)
						throw Error("#macro needs a name");
					while (true)
					{
						SkipWhitespace();
						if (Peek(0) == ',')
						{
							pos++;
							continue;
						}
						if (Peek(0) == ')')
						{
							pos++;
							break;
						}
						Reference parameter;
						bool quiet;
						if (!TryParseReference(out parameter, out quiet))
							throw Error("#macro parameters must be references");
						node.Parameters.Add(parameter.Root);
					}
					GobbleLine(blank, text);
					Flush(text, nodes);
					string end = ParseBlock(node.Children);
					if (end != "end")
						throw Error("#macro without #end");
					nodes.Add(node);
					return true;
				}
				case "parse":
				case "include":
				{
					if (!hasArgs)
						return false;
					pos = q + 1;
					TemplateNode node = new TemplateNode(directive == "parse" ? NodeKind.Parse : NodeKind.Include);
					// Both directives take a single expression here, so a comma after it fails at
					// Expect, while Velocity's #include also accepts several comma-separated
					// files.
					node.Expression = ParseExpression();
					Expect(')');
					GobbleLine(blank, text);
					Flush(text, nodes);
					nodes.Add(node);
					return true;
				}
				default:
				{
					if (!hasArgs)
						return false;
					// a call of a macro (the renderer writes it as it stands when no such macro is defined)
					pos = q + 1;
					TemplateNode node = new TemplateNode(NodeKind.MacroCall);
					node.Name = directive;
					while (true)
					{
						SkipWhitespace();
						if (Peek(0) == ',')
						{
							pos++;
							continue;
						}
						if (Peek(0) == ')')
						{
							pos++;
							break;
						}
						if (pos >= s.Length)
							throw Error("unclosed macro call #" + directive);
						node.Arguments.Add(ParsePrimaryOrUnary());
					}
					node.Text = s.Substring(start, pos - start);
					GobbleLine(blank, text);
					Flush(text, nodes);
					nodes.Add(node);
					return true;
				}
			}
		}

		private bool TryParseReference(out Reference reference, out bool quiet)
		{
			reference = null;
			quiet = false;
			int start = pos;
			int p = pos + 1;
			if (p < s.Length && s[p] == '!')
			{
				quiet = true;
				p++;
			}
			bool formal = false;
			if (p < s.Length && s[p] == '{')
			{
				formal = true;
				p++;
			}
			if (p >= s.Length || !IsIdStart(s[p]))
				return false;
			int idStart = p;
			while (p < s.Length && IsIdChar(s[p]))
				p++;
			Reference r = new Reference();
			r.Root = s.Substring(idStart, p - idStart);
			pos = p;
			while (pos < s.Length)
			{
				if (s[pos] == '.' && pos + 1 < s.Length && IsIdStart(s[pos + 1]))
				{
					int partStart = ++pos;
					while (pos < s.Length && IsIdChar(s[pos]))
						pos++;
					ReferencePart part = new ReferencePart();
					part.Name = s.Substring(partStart, pos - partStart);
					if (pos < s.Length && s[pos] == '(')
					{
						pos++;
						part.IsMethod = true;
						ParseArguments(part.Arguments, ')');
					}
					r.Parts.Add(part);
					continue;
				}
				if (s[pos] == '[' && pos + 1 < s.Length && s[pos + 1] != ']')
				{
					int save = pos;
					try
					{
						pos++;
						ReferencePart part = new ReferencePart();
						part.Index = ParseExpression();
						Expect(']');
						r.Parts.Add(part);
						continue;
					}
					catch (InvalidOperationException)
					{
						pos = save;
					}
				}
				break;
			}
			if (formal)
			{
				if (pos >= s.Length || s[pos] != '}')
				{
					pos = start;
					return false;
				}
				pos++;
			}
			r.Source = s.Substring(start, pos - start);
			reference = r;
			return true;
		}

		private void ParseArguments(List<Expr> arguments, char close)
		{
			SkipWhitespace();
			if (Peek(0) == close)
			{
				pos++;
				return;
			}
			while (true)
			{
				arguments.Add(ParseExpression());
				SkipWhitespace();
				if (Peek(0) == ',')
				{
					pos++;
					continue;
				}
				Expect(close);
				return;
			}
		}

		private void SkipWhitespace()
		{
			while (pos < s.Length && char.IsWhiteSpace(s[pos]))
				pos++;
		}

		private void Expect(char c)
		{
			SkipWhitespace();
			if (Peek(0) != c)
				throw Error("'" + c + "' expected");
			pos++;
		}

		private bool TryOperator(params string[] ops)
		{
			SkipWhitespace();
			foreach (string op in ops)
			{
				if (string.Compare(s, pos, op, 0, op.Length, StringComparison.Ordinal) != 0)
					continue;
				// word operators must stand alone; '=' and '<' must not start '==' / '<=' wrongly
				if (IsIdStart(op[0]) && pos + op.Length < s.Length && IsIdChar(s[pos + op.Length]))
					continue;
				if ((op == "<" || op == ">" || op == "!") && Peek(op.Length) == '=')
					continue;
				pos += op.Length;
				lastOperator = op;
				return true;
			}
			return false;
		}

		private string lastOperator;

		private static string Normalize(string op)
		{
			switch (op)
			{
				case "or": return "||";
				case "and": return "&&";
				case "eq": return "==";
				case "ne": return "!=";
				case "lt": return "<";
				case "gt": return ">";
				case "le": return "<=";
				case "ge": return ">=";
				case "not": return "!";
				default: return op;
			}
		}

		private Expr Binary(string op, Expr left, Expr right)
		{
			return new Expr { Kind = ExprKind.Binary, Op = Normalize(op), Left = left, Right = right };
		}

		internal Expr ParseExpression()
		{
			Expr left = ParseAnd();
			while (TryOperator("||", "or"))
			{
				string op = lastOperator;
				left = Binary(op, left, ParseAnd());
			}
			return left;
		}

		private Expr ParseAnd()
		{
			Expr left = ParseEquality();
			while (TryOperator("&&", "and"))
			{
				string op = lastOperator;
				left = Binary(op, left, ParseEquality());
			}
			return left;
		}

		private Expr ParseEquality()
		{
			Expr left = ParseRelational();
			while (TryOperator("==", "!=", "eq", "ne"))
			{
				string op = lastOperator;
				left = Binary(op, left, ParseRelational());
			}
			return left;
		}

		private Expr ParseRelational()
		{
			Expr left = ParseAdditive();
			while (TryOperator("<=", ">=", "<", ">", "le", "ge", "lt", "gt"))
			{
				string op = lastOperator;
				left = Binary(op, left, ParseAdditive());
			}
			return left;
		}

		private Expr ParseAdditive()
		{
			Expr left = ParseMultiplicative();
			while (TryOperator("+", "-"))
			{
				string op = lastOperator;
				left = Binary(op, left, ParseMultiplicative());
			}
			return left;
		}

		private Expr ParseMultiplicative()
		{
			Expr left = ParsePrimaryOrUnary();
			while (TryOperator("*", "/", "%"))
			{
				string op = lastOperator;
				left = Binary(op, left, ParsePrimaryOrUnary());
			}
			return left;
		}

		private Expr ParsePrimaryOrUnary()
		{
			if (TryOperator("!", "not", "-"))
			{
				string op = Normalize(lastOperator);
				return new Expr { Kind = ExprKind.Unary, Op = op, Left = ParsePrimaryOrUnary() };
			}
			SkipWhitespace();
			char c = Peek(0);
			if (c == '(')
			{
				pos++;
				Expr inner = ParseExpression();
				Expect(')');
				return inner;
			}
			if (c == '"' || c == '\'')
				return ParseString(c);
			if (char.IsDigit(c))
				return ParseNumber();
			if (c == '$')
			{
				Reference reference;
				bool quiet;
				if (!TryParseReference(out reference, out quiet))
					throw Error("reference expected");
				return new Expr { Kind = ExprKind.Reference, Ref = reference };
			}
			if (c == '[')
			{
				pos++;
				Expr list = new Expr { Kind = ExprKind.List };
				SkipWhitespace();
				if (Peek(0) == ']')
				{
					pos++;
					return list;
				}
				Expr first = ParseExpression();
				SkipWhitespace();
				if (Peek(0) == '.' && Peek(1) == '.')
				{
					pos += 2;
					Expr last = ParseExpression();
					Expect(']');
					return new Expr { Kind = ExprKind.Range, Left = first, Right = last };
				}
				list.Items.Add(first);
				while (true)
				{
					SkipWhitespace();
					if (Peek(0) == ',')
					{
						pos++;
						list.Items.Add(ParseExpression());
						continue;
					}
					Expect(']');
					return list;
				}
			}
			if (c == '{')
			{
				pos++;
				Expr map = new Expr { Kind = ExprKind.Map };
				SkipWhitespace();
				if (Peek(0) == '}')
				{
					pos++;
					return map;
				}
				while (true)
				{
					Expr key = ParseExpression();
					Expect(':');
					Expr value = ParseExpression();
					map.Items.Add(key);
					map.Items.Add(value);
					SkipWhitespace();
					if (Peek(0) == ',')
					{
						pos++;
						continue;
					}
					Expect('}');
					return map;
				}
			}
			if (IsIdStart(c))
			{
				int start = pos;
				while (pos < s.Length && IsIdChar(s[pos]))
					pos++;
				string word = s.Substring(start, pos - start);
				if (word == "true")
					return new Expr { Kind = ExprKind.Literal, Value = true };
				if (word == "false")
					return new Expr { Kind = ExprKind.Literal, Value = false };
				if (word == "null")
					return new Expr { Kind = ExprKind.Literal, Value = null };
				pos = start;
			}
			throw Error("expression expected");
		}

		private Expr ParseNumber()
		{
			int start = pos;
			while (pos < s.Length && char.IsDigit(s[pos]))
				pos++;
			bool isDecimal = false;
			if (pos + 1 < s.Length && s[pos] == '.' && char.IsDigit(s[pos + 1]))
			{
				isDecimal = true;
				pos++;
				while (pos < s.Length && char.IsDigit(s[pos]))
					pos++;
			}
			string number = s.Substring(start, pos - start);
			object value;
			if (isDecimal)
				value = double.Parse(number, CultureInfo.InvariantCulture);
			else
			{
				long l = long.Parse(number, CultureInfo.InvariantCulture);
				value = l >= int.MinValue && l <= int.MaxValue ? (object)(int)l : l;
			}
			return new Expr { Kind = ExprKind.Literal, Value = value };
		}

		private Expr ParseString(char quote)
		{
			pos++;
			StringBuilder sb = new StringBuilder();
			while (true)
			{
				if (pos >= s.Length)
					throw Error("unclosed string");
				char c = s[pos];
				if (c == '\\' && (Peek(1) == quote || Peek(1) == '\\'))
				{
					sb.Append(Peek(1));
					pos += 2;
					continue;
				}
				if (c == quote)
				{
					if (Peek(1) == quote)
					{
						// a doubled quote stands for one quote
						sb.Append(quote);
						pos += 2;
						continue;
					}
					pos++;
					break;
				}
				sb.Append(c);
				pos++;
			}
			string text = sb.ToString();
			if (quote == '"' && (text.IndexOf('$') >= 0 || text.IndexOf('#') >= 0))
			{
				TemplateNode template = new TemplateParser(text, name).Parse();
				return new Expr { Kind = ExprKind.Interpolated, Template = template, Value = text };
			}
			return new Expr { Kind = ExprKind.Literal, Value = text };
		}
	}
}
