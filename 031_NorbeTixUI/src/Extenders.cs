using C1.Silverlight.RichTextBox;
using TorveNor.Utilities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace NorbeTix.UI
{
	/// <summary>
	/// Hit-testing, visual-tree search, scrolling, event raising and type-check helpers for the
	/// designer.
	/// </summary>
	public static class Extenders
	{
		public static bool IsInside(this GlobalPoint location, UIElement element)
		{
			Point p = location.GetPoint(element);
			// Edges count as inside: a point exactly on the right or bottom border (X == Width)
			// still hits.
			if (p.X >= 0 && p.Y >= 0 && p.X <= element.RenderSize.Width && p.Y <= element.RenderSize.Height)
			{
				return true;
			}
		    return false;
		}

		/// <summary>
		/// Same test as the overload above with the arguments swapped, so either reads naturally at
		/// the call site.
		/// </summary>
		public static bool IsInside(this UIElement element, GlobalPoint location)
		{
			Point p = location.GetPoint(element);
			if (p.X >= 0 && p.Y >= 0 && p.X <= element.RenderSize.Width && p.Y <= element.RenderSize.Height)
			{
				return true;
			}
		    return false;
		}

		/// <summary>
		/// The returned point is relative to the element itself, e.g. a 100x40 element gives (50,
		/// 20) in its own space.
		/// </summary>
		public static GlobalPoint CenterOf(this FrameworkElement element)
		{
			return new GlobalPoint(element, new Point(element.RenderSize.Width / 2, element.RenderSize.Height / 2));
		}

		/// <summary>
		/// The mouse position in the root visual's coordinates.
		/// </summary>
		public static GlobalPoint GetRootVisualPoint(this System.Windows.Input.MouseEventArgs e)
		{
			return new GlobalPoint(e).GetRootVisualPoint();
		}

		public static Point CenterOf(this FrameworkElement element, UIElement targetElement)
		{
			Point p = new Point(element.RenderSize.Width / 2, element.RenderSize.Height / 2);
			// Maps the local center into targetElement's coordinates; this throws if the two are
			// not in the same visual tree.
			return element.TransformToVisual(targetElement).Transform(p);
		}

		/// <summary>
		/// Convenience overload for callers that do not need the nearest point on the segment.
		/// </summary>
		public static int IndexOfSegment(this PointCollection points, Point point, double radius)
		{
			Point point3;
			return IndexOfSegment(points, point, radius, out point3);
		}

		/// <summary>
		/// Returns the index i of the first segment points[i]..points[i+1] within radius of point,
		/// so with 4 points the result is 0..2 or -1.
		/// </summary>
		public static int IndexOfSegment(this PointCollection points, Point point, double radius, out Point segmentPoint)
		{
			if (points.Count > 1)
			{
				for (int i = 0; i < points.Count - 1; i++)
				{
					if (GeometryExtenders.DistanceToSegment(point, points[i], points[i + 1], out segmentPoint) <= radius)
					{
						return i;
					}
				}
			}
			// NaN marks "no segment hit"; fewer than two points always lands here.
			segmentPoint = new Point(double.NaN, double.NaN);
			return -1;
		}

		/// <summary>
		/// Returns the deepest descendant of type T under point, falling back to element itself if
		/// it is a T, else null.
		/// </summary>
		public static T GetElementOfType<T>(this UIElement element, GlobalPoint point)
			where T: DependencyObject
		{
			if (element == null) 
				return null;

			T test = element as T;
			Stack<DependencyObject> stack = new Stack<DependencyObject>();
			stack.Push(element);

			while (stack.Count > 0)
			{
				DependencyObject parent = stack.Pop();
				// Only children under the point are pushed, so whole subtrees away from the point
				// are skipped.
				for (int n = 0; n < VisualTreeHelper.GetChildrenCount(parent); n++)
				{
					DependencyObject oneChild = VisualTreeHelper.GetChild(parent, n);
					if (!(oneChild is UIElement) || !((UIElement)oneChild).IsInside(point))
						continue;

					// Later matches overwrite earlier ones, so the last T found along the path
					// under the point wins.
					if (oneChild is T)
						test = (T)oneChild;

					stack.Push(oneChild);
				}
			}
			return test;
		}
		public static String[] GetEnumNames(this Type enumType)
		{
			if (!enumType.IsEnum)
				throw new System.ArgumentException("Type is not an enum.", "enumType");

			// Enum members are the public static fields, so this lists the names in declaration
			// order.
			FieldInfo[] fi = enumType.GetFields(BindingFlags.Static | BindingFlags.Public);
			String[] result = new string[fi.Length];

			for (Int32 i = 0; i < fi.Length; i++)
			{
				result[i] = fi[i].Name;
			}
			return result;
		}
		/// <summary>
		/// Check to see if element is a child of parent at any level
		/// </summary>
		/// <param name="element"></param>
		/// <param name="parent"></param>
		/// <returns></returns>
		public static Boolean IsChildOf(this DependencyObject element, DependencyObject parent)
		{
			DependencyObject e = element;
			while (e != null)
			{
				// The element counts as a child of itself when element == parent.
				if (e == parent)
					return true;
				e = VisualTreeHelper.GetParent(e);
			}
			return false;
		}

		/// <summary>
		/// Gets all children of a given element type
		/// </summary>
		/// <typeparam name="T">The type of element to search for</typeparam>
		/// <param name="element">The element to start the search</param>
		/// <param name="searchInSubTreeCondition">The condition to search in the sub elements of the current element. Default null means return all elements.</param>
		/// <returns>Returns an <see cref="IEnumerable{T}"/> of the objects</returns>
		[SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter", Justification = "Design decision to make this signature")]
		public static IEnumerable<T> FindChildren<T>(this DependencyObject element, Func<UIElement, bool> searchInSubTreeCondition) where T : class
		{
			if (element == null)
				yield break;

			if (searchInSubTreeCondition == null)
			{
				searchInSubTreeCondition = (ui) => true;
			}

			var queue = new Queue<DependencyObject>();
			queue.Enqueue(element);

			while (queue.Count > 0)
			{
				DependencyObject parent = queue.Dequeue();
				if (parent == null)
					continue;

				for (int n = 0; n < VisualTreeHelper.GetChildrenCount(parent); n++)
				{
					DependencyObject oneChild = VisualTreeHelper.GetChild(parent, n);
					if (oneChild is T)
					{
						// A match is yielded even when its subtree is then excluded by the
						// condition.
						yield return oneChild as T;
					}

					// if the item is a UIElement and we don't want to go in the sub elements 
					if (oneChild is UIElement && !searchInSubTreeCondition((UIElement)oneChild))
					{
						continue;
					}

					queue.Enqueue(oneChild);
				}
			}
		}

		/// <summary>
		/// Gets the first child of a given element type
		/// </summary>
		/// <typeparam name="T">The type of element to search for</typeparam>
		/// <param name="element">The element to start the search</param>
		/// <param name="searchInSubTreeCondition">The condition to search in the sub elements of the current element. Default null means search all elements.</param>
		/// <returns>Returns the first object found, or the default value if there is none</returns>
		[SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter", Justification = "Design decision to make this signature")]
		public static T FindFirstChild<T>(this DependencyObject element, Func<UIElement, bool> searchInSubTreeCondition) where T : class
		{
			// Stops the walk at the first match because FindChildren is lazy.
			return FindChildren<T>(element, searchInSubTreeCondition).FirstOrDefault();
		}

		/// <summary>
		/// The target offset is a rough estimate: the sizes of every descendant before and
		/// including element are summed in tree order.
		/// </summary>
		public static void ScrollToElement(this ScrollViewer scrollViewer, UIElement element)
		{
			var descendents = scrollViewer.GetVisualDescendants().Cast<UIElement>();

			double x = 0;
			double y = 0;
			int i = -1;
			do
			{
				i++;
				// If element is not found, x and y end up as the sum over all descendants.
				if (descendents.Count() <= i)
					break;
				x += descendents.ElementAt(i).RenderSize.Width;
				y += descendents.ElementAt(i).RenderSize.Height;
			} while (!descendents.ElementAt(i).Equals(element));
			if (scrollViewer.HorizontalScrollBarVisibility == ScrollBarVisibility.Visible || scrollViewer.HorizontalScrollBarVisibility == ScrollBarVisibility.Auto)
			{
				if (scrollViewer.HorizontalOffset + scrollViewer.ViewportWidth < x)
				{
					// Scrolls only when the estimate lies past the right edge, leaving element at
					// the right of the viewport.
					x -= scrollViewer.ViewportWidth;
					scrollViewer.ScrollToHorizontalOffset(x);
				}
			}
			if (scrollViewer.VerticalScrollBarVisibility == ScrollBarVisibility.Visible || scrollViewer.VerticalScrollBarVisibility == ScrollBarVisibility.Auto)
			{
				if (scrollViewer.VerticalOffset + scrollViewer.ViewportHeight < y)
				{
					y -= scrollViewer.ViewportHeight;
				}
				else if (scrollViewer.VerticalOffset - scrollViewer.ViewportHeight > y)
				{
					y += scrollViewer.ViewportHeight;
				}
				else
				{
					// Within the viewport the offset is kept, so the vertical scroll below is then
					// a no-op.
					y = scrollViewer.VerticalOffset;
				}
				scrollViewer.ScrollToVerticalOffset(y);
			}
		}

		/// <summary>
		/// Null means no subscribers, so raising is skipped instead of throwing.
		/// </summary>
		public static void RaiseEvent(this EventHandler @event, object sender, EventArgs e)
		{
			if (@event != null)
			{
				@event(sender, e);
			}
		}

		public static void RaiseEvent<T>(this EventHandler<T> @event, object sender, T e) where T : EventArgs
		{
			if (@event != null)
			{
				@event(sender, e);
			}
		}

		public static void RaiseEvent(this RoutedEventHandler @event, object sender, RoutedEventArgs e)
		{
			if (@event != null)
			{
				@event(sender, e);
			}
		}
        
		public static void RaiseEvent(this PropertyChangedEventHandler @event, object sender, PropertyChangedEventArgs e)
		{
			if (@event != null)
			{
				@event(sender, e);
			}
		}
        
		public static object GetValue(this object data, string propertyName)
		{
            // Null data or a blank name gives null, the same as a missing property.
            if (data == null || String.IsNullOrWhiteSpace(propertyName)) return null;

			object value = null;
			// Only public instance or static properties by exact name; an indexer or an ambiguous
			// name is not handled here.
			PropertyInfo p = data.GetType().GetProperty(propertyName);
			if (p != null)
				value = p.GetValue(data, null);
			return value;
		}

        public static T GetValue<T>(this object data, string propertyName)
        {
            if (data == null || String.IsNullOrWhiteSpace(propertyName)) return default(T);

            object value = data.GetValue(propertyName);

            // A null value or a value of another type yields default(T), so 0 cannot be told apart
            // from missing for value types.
            if (value is T)
                return (T)value;

            return default(T);
        }
        
        public static bool IsDate(this object value)
        {
            if (value == null) return false;
            return value.GetType().IsDate();
        }
        
        public static bool IsDate(this Type type)
        {
            // Only DateTime counts; Nullable<DateTime> is false.
            return (type == typeof(DateTime));
        }

		public static bool IsNumber(this Type type)
		{
			// Lists the built-in numeric primitives plus decimal; char, bool and BigInteger are
			// excluded.
			return type == typeof(byte) || type == typeof(sbyte) || type == typeof(float)
				|| type == typeof(short) || type == typeof(int) || type == typeof(long) 
				|| type == typeof(ushort) || type == typeof(uint) || type == typeof(ulong)
				|| type == typeof(decimal) || type == typeof(double);
		}

		public static bool IsNumberOrNullableNumber(this Type type)
		{
			// Unwraps Nullable<T> and tests T, so int? is a number.
			return type.IsNullable() ? type.GetGenericArguments()[0].IsNumber() : type.IsNumber();
		}

		public static bool IsEnumOrNullableEnum(this Type type)
		{
			return type.IsNullable() ? type.GetGenericArguments()[0].IsEnum : type.IsEnum;
		}

		public static bool IsNumber(this object value) 
		{
			if (value == null) return false;
			return value.GetType().IsNumber();
		}

		public static bool IsNullableType(this Type type)
		{
			return type != null && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>);
		}

		public static int Count(this IEnumerable source)
		{
			// Uses ICollection.Count when present to avoid a full enumeration.
			if (source is System.Collections.ICollection)
				return ((System.Collections.ICollection)source).Count;
			else if (source == null)
				return 0;
			else
			{
				int count = 0;

				IEnumerator enumerator = source.GetEnumerator();
				while (enumerator.MoveNext())
					count++;

				return count;
			}
		}
		// Determines whether one sequence is a prefix of another.
		public static bool StartsWith<T>(this IEnumerable<T> source,
			IEnumerable<T> prefix)
		{
			IEnumerator<T> sourceEnumerator = source.GetEnumerator();
			IEnumerator<T> prefixEnumerator = prefix.GetEnumerator();

			while (prefixEnumerator.MoveNext())
			{
				// If this isn't true, we got to the end of the
				// source without finding all the prefix elements.
				if (!sourceEnumerator.MoveNext())
					return false;
				if (!object.Equals(prefixEnumerator.Current,
					  sourceEnumerator.Current))
					return false;
			}
			// An empty prefix is a prefix of any source.
			return true;
		}

	}
}
