/*
 * Adds an Enum extension that finds the value's member by name through reflection and returns its
 * DescriptionAttribute text, or null when no description is set.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace ZalvoVia.Mvc.Host.Models
{
	public static class Helper
	{
		public static string GetDescription(this Enum enumeration)
		{
			return enumeration.GetType().GetMember(enumeration.ToString())[0].GetCustomAttributes(typeof(DescriptionAttribute), false).Cast<DescriptionAttribute>().SingleOrDefault()?.Description;
		}
	}
}
