/*
 * Turns an exception and its chain of inner exceptions into text, innermost first. Each message is
 * followed by one formatted line per stack frame.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
namespace NorbeTix.UI
{
    public static class ExceptionExtender
    {
		public static string GetExceptionDetails(this Exception ex)
		{
		 	if (ex == null) return string.Empty;
			StringBuilder result = new StringBuilder();
			// Pushing from outer to inner and then popping gives innermost first. Example: A
			// wrapping B wrapping C prints C, then B, then A.
			Stack<Exception> exceptions = new Stack<Exception>();
			for (Exception e = ex; e != null; e = e.InnerException)
			{
				exceptions.Push(e);
			}
			while (exceptions.Count > 0)
			{
				Exception e = exceptions.Pop();
				result.AppendLine(e.Message);
				try
				{
					StackTrace trace = new StackTrace(e);
					StringBuilder sb = new StringBuilder();
					if (trace != null)
					{
						// Walking the frames in reverse and inserting each line at the front
						// restores the original GetFrames order.
						foreach (var frame in trace.GetFrames().Reverse())
						{
							var stackInfo = new StringBuilder();
							stackInfo.AppendFormat("    at {0}.{1}.{2}, {3} (IL offset: 0x{4})", frame.GetMethod().ReflectedType.FullName, frame.GetMethod().ReflectedType.Name, frame.GetMethod().Name, frame.GetMethod().ReflectedType.Assembly.FullName, frame.GetILOffset().ToString("x")).AppendLine();
							sb.Insert(0, stackInfo);
						}
					}
					result.Append(sb);
				}
				catch
				{
					// If building any frame line throws, the partial lines are dropped and that
					// exception's own StackTrace text is used instead.
					result.Append(e.StackTrace);
				}
			}
		
			return result.ToString();
		}
    }

}
