/*
 * Combines named child providers under a single IntersectionRootCategoryGenerator. Providers must
 * be added before the first call that checks the root generator, because that call initializes the
 * root once and locks out further additions. A static editor list is shared across all instances.
 */
using TorveNor.Design.Properties.Internal;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.Properties
{
	public sealed class IntersectionContextProvider : GeneratorBasedContextProvider
	{
		IntersectionRootCategoryGenerator root;
		bool initialized;
		private static List<String> allowedEditors = new List<string>();

		internal static String[] AllowedEditors
		{
			get { return allowedEditors.ToArray(); }
		}

		public static void AddAllowedEditor(String mvcEditorClassName)
		{
			if (allowedEditors.Contains(mvcEditorClassName))
			{
				return;
			}
			allowedEditors.Add(mvcEditorClassName);
		}

		public static bool IsEditorAllowed(String mvcEditorClassName)
		{
			return allowedEditors.Contains(mvcEditorClassName);
		}

		public IntersectionContextProvider(bool createInfoNode = false)
		{
			RootGenerator = root = new IntersectionRootCategoryGenerator(createInfoNode);
		}

		protected override void CheckRootGenerator()
		{
			base.CheckRootGenerator();
			// The flag is set before Initialize, so a failing initialization is not retried.
			if (!initialized)
			{
				initialized = true;
				try
				{
					// Handlers are detached during Initialize so the changes it makes raise no
					// NodeChanged events, and the finally block reattaches them even if it throws.
					DisconnectRootGenerator();
					root.Initialize();
				}
				finally
				{
					ConnectRootGenerator();
				}
			}
		}

		public IntersectionContextProvider AddProvider(string name, IContextProvider provider)
		{
			if (initialized)
			{
				throw new InvalidOperationException("You cannot add a child provider after this provider was initialized.");
			}
			root.AddProvider(name, provider);
			return this;
		}
	}
}
