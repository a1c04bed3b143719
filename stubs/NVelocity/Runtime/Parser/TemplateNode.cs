// Stand-in for NVelocity (not served): the parsed form of a template.
using System.Collections.Generic;

namespace NVelocity.Runtime.Parser
{
	internal enum NodeKind
	{
		Block,
		Text,
		Reference,
		Set,
		If,
		Foreach,
		Macro,
		MacroCall,
		Parse,
		Include,
		Stop,
		Break,
	}

	internal class TemplateNode
	{
		internal NodeKind Kind;
		internal string Text;
		internal string Name;
		internal bool Quiet;
		internal Expr Expression;
		internal List<Expr> Arguments = new List<Expr>();
		internal List<string> Parameters = new List<string>();
		internal List<TemplateNode> Children = new List<TemplateNode>();
		// #if: the condition of each branch, and the body of each branch (an #else body has a null condition)
		internal List<Expr> Conditions = new List<Expr>();
		internal List<TemplateNode> Branches = new List<TemplateNode>();

		internal TemplateNode(NodeKind kind)
		{
			this.Kind = kind;
		}
	}

	internal enum ExprKind
	{
		Literal,
		Interpolated,
		Reference,
		List,
		Range,
		Map,
		Unary,
		Binary,
	}

	internal class Expr
	{
		internal ExprKind Kind;
		internal object Value;
		internal string Op;
		internal Expr Left;
		internal Expr Right;
		internal List<Expr> Items = new List<Expr>();
		internal Reference Ref;
		internal TemplateNode Template;
	}

	internal class Reference
	{
		internal string Root;
		internal List<ReferencePart> Parts = new List<ReferencePart>();
		internal string Source;
	}

	internal class ReferencePart
	{
		internal string Name;
		internal bool IsMethod;
		internal Expr Index;
		internal List<Expr> Arguments = new List<Expr>();
	}
}
