/*
 * Marker attribute for classes, with no members; a class may carry it several times.
 */
using System;

namespace TorveNor.ServiceLayer.Utilities{
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class AutoRegisterNativeTypeAttribute:Attribute
	{
	}
}
