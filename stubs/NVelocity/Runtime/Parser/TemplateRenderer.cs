// Stand-in for NVelocity (not served): merges a parsed template with a context.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using NVelocity.Context;

namespace NVelocity.Runtime.Parser
{
	internal class TemplateRenderer
	{
		private class StopException : Exception
		{
		}

		private class BreakException : Exception
		{
		}

		// what $foreach names inside a #foreach
		public class ForeachInfo
		{
			public int Count { get; set; }
			public int Index { get; set; }
			public bool HasNext { get; set; }
			public bool First { get { return Index == 0; } }
			public bool Last { get { return !HasNext; } }
		}

		private readonly IContext context;
		private readonly TemplateLoader loader;
		private readonly Dictionary<string, TemplateNode> macros = new Dictionary<string, TemplateNode>(StringComparer.Ordinal);
		private readonly List<Dictionary<string, object>> scopes = new List<Dictionary<string, object>>();
		private int depth;

		internal TemplateRenderer(IContext context, TemplateLoader loader)
		{
			this.context = context ?? new VelocityContext();
			this.loader = loader;
		}

		internal void Render(TemplateNode root, TextWriter writer)
		{
			CollectMacros(root);
			try
			{
				RenderNodes(root.Children, writer);
			}
			catch (StopException)
			{
			}
		}

		private void CollectMacros(TemplateNode node)
		{
			foreach (TemplateNode child in node.Children)
			{
				if (child.Kind == NodeKind.Macro)
					macros[child.Name] = child;
			}
		}

		private void RenderNodes(List<TemplateNode> nodes, TextWriter writer)
		{
			foreach (TemplateNode node in nodes)
				RenderNode(node, writer);
		}

		private void RenderNode(TemplateNode node, TextWriter writer)
		{
			switch (node.Kind)
			{
				case NodeKind.Block:
					RenderNodes(node.Children, writer);
					break;
				case NodeKind.Text:
					writer.Write(node.Text);
					break;
				case NodeKind.Reference:
				{
					object value = Evaluate(node.Expression);
					if (value != null)
						writer.Write(ToText(value));
					else if (!node.Quiet)
						writer.Write(node.Text);
					break;
				}
				case NodeKind.Set:
					Assign(node.Arguments[0].Ref, node.Expression);
					break;
				case NodeKind.If:
					for (int i = 0; i < node.Branches.Count; i++)
					{
						Expr condition = node.Conditions[i];
						if (condition == null || IsTrue(Evaluate(condition)))
						{
							RenderNodes(node.Branches[i].Children, writer);
							break;
						}
					}
					break;
				case NodeKind.Foreach:
					RenderForeach(node, writer);
					break;
				case NodeKind.Macro:
					macros[node.Name] = node;
					break;
				case NodeKind.MacroCall:
					RenderMacroCall(node, writer);
					break;
				case NodeKind.Parse:
				{
					object templateName = Evaluate(node.Expression);
					if (templateName == null || loader == null)
						break;
					// The nesting limit for #parse is fixed at 20 here, whereas Velocity reads it
					// from directive.parse.max.depth, which defaults to 10.
					if (++depth > 20)
						throw new InvalidOperationException("#parse nested too deeply: " + templateName);
					try
					{
						Template template = loader.GetTemplate(templateName.ToString(), null);
						StringWriter inner = new StringWriter();
						template.Merge(new ScopedContext(this), inner);
						writer.Write(inner.ToString());
					}
					finally
					{
						depth--;
					}
					break;
				}
				case NodeKind.Include:
				{
					object resourceName = Evaluate(node.Expression);
					if (resourceName != null && loader != null)
						writer.Write(loader.ReadResource(resourceName.ToString(), null));
					break;
				}
				case NodeKind.Stop:
					throw new StopException();
				case NodeKind.Break:
					throw new BreakException();
			}
		}

		private void RenderForeach(TemplateNode node, TextWriter writer)
		{
			object source = Evaluate(node.Expression);
			IEnumerable items = AsEnumerable(source);
			if (items == null)
				return;
			List<object> list = items.Cast<object>().ToList();
			Dictionary<string, object> scope = new Dictionary<string, object>(StringComparer.Ordinal);
			scopes.Add(scope);
			try
			{
				for (int i = 0; i < list.Count; i++)
				{
					scope[node.Name] = list[i];
					scope["velocityCount"] = i + 1;
					scope["velocityHasNext"] = i < list.Count - 1;
					scope["foreach"] = new ForeachInfo { Count = i + 1, Index = i, HasNext = i < list.Count - 1 };
					try
					{
						RenderNodes(node.Children, writer);
					}
					catch (BreakException)
					{
						break;
					}
				}
			}
			finally
			{
				scopes.Remove(scope);
			}
		}

		private static IEnumerable AsEnumerable(object source)
		{
			if (source == null || source is string)
				return null;
			IDictionary dictionary = source as IDictionary;
			if (dictionary != null)
				return dictionary.Values;
			IEnumerable enumerable = source as IEnumerable;
			if (enumerable != null)
				return enumerable;
			IEnumerator enumerator = source as IEnumerator;
			if (enumerator != null)
			{
				List<object> items = new List<object>();
				while (enumerator.MoveNext())
					items.Add(enumerator.Current);
				return items;
			}
			return null;
		}

		private void RenderMacroCall(TemplateNode node, TextWriter writer)
		{
			TemplateNode macro;
			if (!macros.TryGetValue(node.Name, out macro))
			{
				writer.Write(node.Text);
				return;
			}
			if (++depth > 100)
				throw new InvalidOperationException("macro #" + node.Name + " nested too deeply");
			Dictionary<string, object> scope = new Dictionary<string, object>(StringComparer.Ordinal);
			for (int i = 0; i < macro.Parameters.Count; i++)
				scope[macro.Parameters[i]] = i < node.Arguments.Count ? Evaluate(node.Arguments[i]) : null;
			scopes.Add(scope);
			try
			{
				RenderNodes(macro.Children, writer);
			}
			finally
			{
				scopes.Remove(scope);
				depth--;
			}
		}

		// lets a #parse'd template see the variables of the loops and macros around it
		private class ScopedContext : IContext
		{
			private readonly TemplateRenderer owner;

			internal ScopedContext(TemplateRenderer owner)
			{
				this.owner = owner;
			}

			public object Put(string key, object value)
			{
				object old = Get(key);
				owner.SetVariable(key, value);
				return old;
			}

			public object Get(string key)
			{
				bool found;
				return owner.Lookup(key, out found);
			}

			public bool ContainsKey(object key)
			{
				bool found;
				owner.Lookup(key as string, out found);
				return found;
			}

			public object[] Keys
			{
				get { return owner.scopes.SelectMany(s => s.Keys).Cast<object>().Concat(owner.context.Keys).Distinct().ToArray(); }
			}

			public object Remove(object key)
			{
				return owner.context.Remove(key);
			}

			public int Count
			{
				get { return Keys.Length; }
			}
		}

		internal object Lookup(string name, out bool found)
		{
			for (int i = scopes.Count - 1; i >= 0; i--)
			{
				object value;
				if (scopes[i].TryGetValue(name, out value))
				{
					found = true;
					return value;
				}
			}
			found = context.ContainsKey(name);
			return context.Get(name);
		}

		internal void SetVariable(string name, object value)
		{
			for (int i = scopes.Count - 1; i >= 0; i--)
			{
				if (scopes[i].ContainsKey(name))
				{
					scopes[i][name] = value;
					return;
				}
			}
			context.Put(name, value);
		}

		private void Assign(Reference target, Expr valueExpr)
		{
			object value = Evaluate(valueExpr);
			// as in Velocity, a reference that comes out null leaves the target as it was
			if (value == null && valueExpr.Kind == ExprKind.Reference)
				return;
			if (target.Parts.Count == 0)
			{
				SetVariable(target.Root, value);
				return;
			}
			bool found;
			object owner = Lookup(target.Root, out found);
			for (int i = 0; i < target.Parts.Count - 1 && owner != null; i++)
				owner = EvaluatePart(owner, target.Parts[i]);
			if (owner == null)
				return;
			ReferencePart last = target.Parts[target.Parts.Count - 1];
			if (last.Index != null)
			{
				SetIndexed(owner, Evaluate(last.Index), value);
				return;
			}
			SetProperty(owner, last.Name, value);
		}

		internal object Evaluate(Expr expr)
		{
			switch (expr.Kind)
			{
				case ExprKind.Literal:
					return expr.Value;
				case ExprKind.Interpolated:
				{
					StringWriter writer = new StringWriter();
					RenderNodes(expr.Template.Children, writer);
					return writer.ToString();
				}
				case ExprKind.Reference:
					return EvaluateReference(expr.Ref);
				case ExprKind.List:
					return expr.Items.Select(Evaluate).ToList();
				case ExprKind.Range:
				{
					int from = Convert.ToInt32(Evaluate(expr.Left), CultureInfo.InvariantCulture);
					int to = Convert.ToInt32(Evaluate(expr.Right), CultureInfo.InvariantCulture);
					List<object> range = new List<object>();
					int step = from <= to ? 1 : -1;
					for (int i = from; ; i += step)
					{
						range.Add(i);
						if (i == to)
							break;
					}
					return range;
				}
				case ExprKind.Map:
				{
					Dictionary<object, object> map = new Dictionary<object, object>();
					for (int i = 0; i + 1 < expr.Items.Count; i += 2)
					{
						object key = Evaluate(expr.Items[i]);
						if (key != null)
							map[key] = Evaluate(expr.Items[i + 1]);
					}
					return map;
				}
				case ExprKind.Unary:
				{
					object operand = Evaluate(expr.Left);
					if (expr.Op == "!")
						return !IsTrue(operand);
					return Arithmetic("-", 0, operand);
				}
				case ExprKind.Binary:
					return EvaluateBinary(expr);
			}
			return null;
		}

		private object EvaluateBinary(Expr expr)
		{
			switch (expr.Op)
			{
				case "&&":
					return IsTrue(Evaluate(expr.Left)) && IsTrue(Evaluate(expr.Right));
				case "||":
					return IsTrue(Evaluate(expr.Left)) || IsTrue(Evaluate(expr.Right));
			}
			object left = Evaluate(expr.Left);
			object right = Evaluate(expr.Right);
			switch (expr.Op)
			{
				case "==":
					return AreEqual(left, right);
				case "!=":
					return !AreEqual(left, right);
				case "<":
				case ">":
				case "<=":
				case ">=":
				{
					if (left == null || right == null)
						return false;
					int c = Compare(left, right);
					switch (expr.Op)
					{
						case "<": return c < 0;
						case ">": return c > 0;
						case "<=": return c <= 0;
						default: return c >= 0;
					}
				}
				default:
					return Arithmetic(expr.Op, left, right);
			}
		}

		private object EvaluateReference(Reference reference)
		{
			bool found;
			object value = Lookup(reference.Root, out found);
			foreach (ReferencePart part in reference.Parts)
			{
				if (value == null)
					return null;
				value = EvaluatePart(value, part);
			}
			return value;
		}

		private object EvaluatePart(object target, ReferencePart part)
		{
			if (part.Index != null)
				return GetIndexed(target, Evaluate(part.Index));
			if (part.IsMethod)
				return Invoke(target, part.Name, part.Arguments.Select(Evaluate).ToArray());
			return GetProperty(target, part.Name);
		}

		private const BindingFlags Instance = BindingFlags.Public | BindingFlags.Instance;

		private static object GetProperty(object target, string name)
		{
			IDictionary<string, object> named = target as IDictionary<string, object>;
			if (named != null)
			{
				object value;
				if (named.TryGetValue(name, out value))
					return value;
			}
			IDictionary dictionary = target as IDictionary;
			if (dictionary != null && dictionary.Contains(name))
				return dictionary[name];

			Type type = target.GetType();
			PropertyInfo property = FindProperty(type, name);
			if (property != null)
				return property.GetValue(target, null);
			FieldInfo field = type.GetField(name, Instance) ?? type.GetField(name, Instance | BindingFlags.IgnoreCase);
			if (field != null)
				return field.GetValue(target);
			foreach (string getter in new[] { "Get" + name, "get" + name, "Is" + name, "is" + name })
			{
				MethodInfo method = type.GetMethod(getter, Instance | BindingFlags.IgnoreCase, null, Type.EmptyTypes, null);
				if (method != null)
					return method.Invoke(target, null);
			}
			// a string indexer, or a get(string) method, last
			PropertyInfo indexer = type.GetProperties(Instance).FirstOrDefault(p =>
				p.GetIndexParameters().Length == 1 && p.GetIndexParameters()[0].ParameterType == typeof(string));
			if (indexer != null)
			{
				try
				{
					return indexer.GetValue(target, new object[] { name });
				}
				catch (TargetInvocationException)
				{
					return null;
				}
			}
			MethodInfo get = type.GetMethod("Get", Instance | BindingFlags.IgnoreCase, null, new[] { typeof(string) }, null);
			if (get != null)
				return get.Invoke(target, new object[] { name });
			return null;
		}

		private static PropertyInfo FindProperty(Type type, string name)
		{
			PropertyInfo[] properties = type.GetProperties(Instance).Where(p => p.GetIndexParameters().Length == 0 && p.CanRead).ToArray();
			return properties.FirstOrDefault(p => p.Name == name)
				?? properties.FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
		}

		private static void SetProperty(object target, string name, object value)
		{
			IDictionary dictionary = target as IDictionary;
			if (dictionary != null)
			{
				dictionary[name] = value;
				return;
			}
			Type type = target.GetType();
			PropertyInfo property = type.GetProperties(Instance).FirstOrDefault(p => p.CanWrite && p.GetIndexParameters().Length == 0 && p.Name == name)
				?? type.GetProperties(Instance).FirstOrDefault(p => p.CanWrite && p.GetIndexParameters().Length == 0 && string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
			if (property != null)
			{
				object converted;
				if (TryConvert(value, property.PropertyType, out converted))
					property.SetValue(target, converted, null);
				return;
			}
			FieldInfo field = type.GetField(name, Instance) ?? type.GetField(name, Instance | BindingFlags.IgnoreCase);
			if (field != null)
			{
				object converted;
				if (TryConvert(value, field.FieldType, out converted))
					field.SetValue(target, converted);
				return;
			}
			Invoke(target, "Set" + name, new[] { value });
		}

		private static object GetIndexed(object target, object index)
		{
			IList list = target as IList;
			if (list != null && IsNumber(index))
			{
				int i = Convert.ToInt32(index, CultureInfo.InvariantCulture);
				if (i < 0)
					i += list.Count;
				return i >= 0 && i < list.Count ? list[i] : null;
			}
			IDictionary dictionary = target as IDictionary;
			if (dictionary != null)
				return index != null && dictionary.Contains(index) ? dictionary[index] : null;
			if (index is string)
				return GetProperty(target, (string)index);
			return Invoke(target, "get_Item", new[] { index });
		}

		private static void SetIndexed(object target, object index, object value)
		{
			IList list = target as IList;
			if (list != null && IsNumber(index))
			{
				list[Convert.ToInt32(index, CultureInfo.InvariantCulture)] = value;
				return;
			}
			IDictionary dictionary = target as IDictionary;
			if (dictionary != null && index != null)
			{
				dictionary[index] = value;
				return;
			}
			Invoke(target, "set_Item", new[] { index, value });
		}

		private static object Invoke(object target, string name, object[] args)
		{
			Type type = target.GetType();
			// static methods too: the templates call GeneratorHelper's (as "helper") on its instance
			IEnumerable<MethodInfo> methods = type.GetMethods(Instance | BindingFlags.Static);
			List<MethodInfo> candidates = methods.Where(m => m.Name == name).ToList();
			if (candidates.Count == 0)
				candidates = methods.Where(m => string.Equals(m.Name, name, StringComparison.OrdinalIgnoreCase)).ToList();
			foreach (MethodInfo method in candidates.OrderBy(m => Distance(m, args)))
			{
				object[] converted;
				if (TryBind(method.GetParameters(), args, out converted))
					return method.Invoke(target, converted);
			}
			return null;
		}

		// prefers overloads whose parameter types are exactly those of the arguments
		private static int Distance(MethodInfo method, object[] args)
		{
			ParameterInfo[] parameters = method.GetParameters();
			if (parameters.Length != args.Length)
				return 1000;
			int distance = 0;
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == null)
					continue;
				Type p = parameters[i].ParameterType;
				if (p == args[i].GetType())
					continue;
				distance += p.IsInstanceOfType(args[i]) ? 1 : 10;
			}
			return distance;
		}

		private static bool TryBind(ParameterInfo[] parameters, object[] args, out object[] converted)
		{
			converted = null;
			bool isParams = parameters.Length > 0 && parameters[parameters.Length - 1].IsDefined(typeof(ParamArrayAttribute), false);
			if (!isParams && parameters.Length != args.Length)
				return false;
			if (isParams && args.Length < parameters.Length - 1)
				return false;
			object[] result = new object[parameters.Length];
			int fixedCount = isParams ? parameters.Length - 1 : parameters.Length;
			for (int i = 0; i < fixedCount; i++)
			{
				if (!TryConvert(args[i], parameters[i].ParameterType, out result[i]))
					return false;
			}
			if (isParams)
			{
				Type elementType = parameters[parameters.Length - 1].ParameterType.GetElementType();
				if (args.Length == parameters.Length && args[args.Length - 1] != null && parameters[parameters.Length - 1].ParameterType.IsInstanceOfType(args[args.Length - 1]))
				{
					result[fixedCount] = args[args.Length - 1];
				}
				else
				{
					Array rest = Array.CreateInstance(elementType, args.Length - fixedCount);
					for (int i = fixedCount; i < args.Length; i++)
					{
						object item;
						if (!TryConvert(args[i], elementType, out item))
							return false;
						rest.SetValue(item, i - fixedCount);
					}
					result[fixedCount] = rest;
				}
			}
			converted = result;
			return true;
		}

		private static bool TryConvert(object value, Type type, out object converted)
		{
			converted = value;
			if (value == null)
				return !type.IsValueType || Nullable.GetUnderlyingType(type) != null;
			if (type.IsInstanceOfType(value))
				return true;
			Type target = Nullable.GetUnderlyingType(type) ?? type;
			try
			{
				if (target.IsEnum)
				{
					converted = value is string ? Enum.Parse(target, (string)value, true) : Enum.ToObject(target, value);
					return true;
				}
				if (target == typeof(string))
				{
					converted = ToText(value);
					return true;
				}
				if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(target) && (IsNumber(value) ? IsNumberType(target) : true))
				{
					converted = Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
					return true;
				}
			}
			catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException || e is ArgumentException)
			{
			}
			return false;
		}

		private static bool IsNumberType(Type type)
		{
			switch (Type.GetTypeCode(type))
			{
				case TypeCode.SByte:
				case TypeCode.Byte:
				case TypeCode.Int16:
				case TypeCode.UInt16:
				case TypeCode.Int32:
				case TypeCode.UInt32:
				case TypeCode.Int64:
				case TypeCode.UInt64:
				case TypeCode.Single:
				case TypeCode.Double:
				case TypeCode.Decimal:
					return true;
				default:
					return false;
			}
		}

		private static bool IsNumber(object value)
		{
			return value != null && !(value is Enum) && IsNumberType(value.GetType());
		}

		private static bool IsIntegral(object value)
		{
			return IsNumber(value) && !(value is float || value is double || value is decimal);
		}

		internal static bool IsTrue(object value)
		{
			if (value == null)
				return false;
			if (value is bool)
				return (bool)value;
			return true;
		}

		private static bool AreEqual(object left, object right)
		{
			if (left == null || right == null)
				return left == null && right == null;
			if (IsNumber(left) && IsNumber(right))
				return Compare(left, right) == 0;
			if (left.GetType() == right.GetType())
				return left.Equals(right);
			return string.Equals(ToText(left), ToText(right), StringComparison.Ordinal);
		}

		private static int Compare(object left, object right)
		{
			if (IsNumber(left) && IsNumber(right))
			{
				if (left is float || left is double || right is float || right is double)
					return Convert.ToDouble(left, CultureInfo.InvariantCulture).CompareTo(Convert.ToDouble(right, CultureInfo.InvariantCulture));
				return Convert.ToDecimal(left, CultureInfo.InvariantCulture).CompareTo(Convert.ToDecimal(right, CultureInfo.InvariantCulture));
			}
			IComparable comparable = left as IComparable;
			if (comparable != null && left.GetType() == right.GetType())
				return comparable.CompareTo(right);
			return string.CompareOrdinal(ToText(left), ToText(right));
		}

		private static object Arithmetic(string op, object left, object right)
		{
			if (op == "+" && (left is string || right is string))
				return ToText(left) + ToText(right);
			if (!IsNumber(left) || !IsNumber(right))
				return null;
			if (IsIntegral(left) && IsIntegral(right))
			{
				long a = Convert.ToInt64(left, CultureInfo.InvariantCulture);
				long b = Convert.ToInt64(right, CultureInfo.InvariantCulture);
				long result;
				switch (op)
				{
					case "+": result = a + b; break;
					case "-": result = a - b; break;
					case "*": result = a * b; break;
					case "/":
						if (b == 0) return null;
						result = a / b;
						break;
					case "%":
						if (b == 0) return null;
						result = a % b;
						break;
					default: return null;
				}
				return result >= int.MinValue && result <= int.MaxValue ? (object)(int)result : result;
			}
			if (left is decimal || right is decimal)
			{
				decimal a = Convert.ToDecimal(left, CultureInfo.InvariantCulture);
				decimal b = Convert.ToDecimal(right, CultureInfo.InvariantCulture);
				switch (op)
				{
					case "+": return a + b;
					case "-": return a - b;
					case "*": return a * b;
					case "/": return b == 0 ? (object)null : a / b;
					case "%": return b == 0 ? (object)null : a % b;
				}
				return null;
			}
			double x = Convert.ToDouble(left, CultureInfo.InvariantCulture);
			double y = Convert.ToDouble(right, CultureInfo.InvariantCulture);
			switch (op)
			{
				case "+": return x + y;
				case "-": return x - y;
				case "*": return x * y;
				case "/": return y == 0 ? (object)null : x / y;
				case "%": return y == 0 ? (object)null : x % y;
			}
			return null;
		}

		private static string ToText(object value)
		{
			return value == null ? string.Empty : value.ToString();
		}
	}
}
