/*
 * Context provider whose generator tree is a "Root" category wrapping one
 * SubContextRootCategoryGenerator built from another provider and a path, named after the path's
 * last segment.
 */
using System;
using System.Linq;
using TorveNor.Design.Properties.Internal;

namespace TorveNor.Design.Properties;

public sealed class SubContextProvider : GeneratorBasedContextProvider
{
	private IContextProvider provider = null;
	private string[] rootPath = null;
	public SubContextProvider(IContextProvider provider, string[] rootPath)
	{
		if (provider == null)
		{
			throw new ArgumentNullException("provider");
		}
		// An empty path is rejected as well, because Last() needs at least one segment.
		if (rootPath == null || rootPath.Length == 0)
		{
			throw new ArgumentNullException("rootPath");
		}
		var generator = new GenericCategoryGenerator("Root");
		generator.AddGenerator(new SubContextRootCategoryGenerator(provider, rootPath, rootPath.Last()));
		RootGenerator = generator;
	}
	public bool IgnoreEditComplete { get; set; }
}
