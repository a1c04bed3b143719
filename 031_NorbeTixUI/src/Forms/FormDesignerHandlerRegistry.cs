/*
 * Maps element type names, optionally refined by a sub-element type, to designer handler types.
 * Register fills a static dictionary that GetHandler reads to build a fresh handler instance on
 * each call.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;

namespace NorbeTix.UI.Forms
{
	/// <summary>
	/// A registry of the form designer handlers by element type
	/// </summary>
    public static class FormDesignerHandlerRegistry
	{
		private static Dictionary<String, Type> handlers;
		static FormDesignerHandlerRegistry()
		{
			handlers = new Dictionary<string, Type>();
		}
		public static void Register(String elementType, String subElementType, Type handlerType)
		{
			if (handlerType == null)
				throw new ArgumentNullException("handlerType");

            // The key is the two names joined, so a null sub-type shares the element-only key. A
            // later registration replaces an earlier one.
            handlers[elementType + (subElementType ?? string.Empty)] = handlerType;
		}

        public static IDesignerHandler GetHandler(String elementType, String subElementType)
        {
            Type handlerType = null;
            string type = elementType + (subElementType ?? string.Empty);
            if (handlers.ContainsKey(type))
            {
                handlerType = handlers[type];
            }
            else
            {
                // Falls back to the element-only registration when no combined key exists.
                type = elementType;
                if (handlers.ContainsKey(type))
                    handlerType = handlers[type];
            }
            
            // A type that does not implement IDesignerHandler yields null through the as cast.
            return handlerType == null ? null : Activator.CreateInstance(handlerType) as IDesignerHandler;
        }
	}


}
