/*
 * Builds and maintains a category tree of editor rows from one or more context providers. Adding a
 * provider walks its nodes breadth first, creating a category for each category node and a
 * WrapperPropertyGenerator for each property node. It then subscribes to the provider's events, so
 * later adds, deletes and updates reshape the tree. Removing a provider takes out its rows and
 * unsubscribes. Disposing disposes each provider that implements IDisposable, and completing all
 * sub-contexts also completes each provider.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.Properties.Internal
{
  internal sealed class WrapperRootCategoryGenerator : GenericCategoryGenerator
  {
    private List<IContextProvider> providers;

    public WrapperRootCategoryGenerator(string label, params IContextProvider[] providers)
      : base(label)
    {
      // Null entries in the arguments are skipped, and AddProvider ignores duplicates.
      this.providers = new List<IContextProvider>();
      if (providers != null && providers.Length > 0)
      {
        foreach (var p in providers)
        {
          if (p == null)
          {
            continue;
          }
          this.AddProvider(p);
        }
      }
    }

    public WrapperRootCategoryGenerator(params IContextProvider[] providers)
      : this(String.Empty, providers)
    {
    }

    internal IContextProvider[] Providers
    {
      get
      {
        // Returns a new array, so callers can loop over it while providers are added or removed.
        return this.providers.ToArray();
      }
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        foreach (var p in this.Providers ?? new IContextProvider[0])
        {
          if (p is IDisposable)
            (p as IDisposable).Dispose();
        }
      }
    }

    internal void AddProvider(IContextProvider provider)
    {
      if (provider == null) throw new ArgumentNullException("provider");
      // Adding the same provider twice does nothing, which keeps event handlers from being
      // attached twice.
      if (this.providers.Contains(provider)) return;

      var queue = new Queue<string[]>();
      // An empty path stands for the root. GetRootNodes is used there, and GetChildrenNodes for
      // every deeper path.
      queue.Enqueue(new string[] { }); // start at the top

      while (queue.Count > 0)
      {
        var path = queue.Dequeue();
        try
        {
          var nodes = path == null || path.Length == 0 ? provider.GetRootNodes() : provider.GetChildrenNodes(path);
          if (nodes == null || nodes.Length == 0)
          {
            continue;
          }
          foreach (var node in nodes)
          {
            // Each node's path is its parent's path plus its own name, for example [] then
            // [General] then [General, Name].
            var newPath = (path ?? new string[0]).Concat(new string[] { node.Name }).ToArray();
            if (node is ContextCategoryNode)
            {
              // Categories are created with the node's index and queued so their children are
              // visited next. Properties become leaf rows.
              var category = EnsureGenericCategory(newPath, node.Index, node as ContextCategoryNode);
              queue.Enqueue(newPath);
            }
            else if (node is ContextPropertyNode)
            {
              AddProperty(provider, newPath, node as ContextPropertyNode);
            }
          }
        }
        catch (Exception ex)
        {
          // A failure on one path is logged and the walk goes on with the rest of the queue, so
          // one failing branch does not stop the provider from being added.
          log.LogException(this, ex);
        }
      }

      // The provider is registered and subscribed only after the whole walk.
      this.providers.Add(provider);
      provider.AfterEditComplete += new ContextProviderEditCompleteEventHandler(OnProviderAfterEditComplete);
      provider.NodeChanged += new ContextProviderEventHandler(OnProviderNodeChanged);
    }

    internal void RemoveProvider(string providerId)
    {
      // Looks the provider up by ContextID. An unknown ID gives null, which the other overload
      // ignores.
      RemoveProvider(this.providers.FirstOrDefault(p => p.ContextID == providerId));
    }

    internal void RemoveProvider(IContextProvider provider)
    {
      if (provider == null || !this.providers.Contains(provider))
        return;
      this.RemoveProperties(provider);
      // Unsubscribing with new delegate instances works because delegate equality compares target
      // and method.
      provider.AfterEditComplete -= new ContextProviderEditCompleteEventHandler(OnProviderAfterEditComplete);
      provider.NodeChanged -= new ContextProviderEventHandler(OnProviderNodeChanged);
      this.providers.Remove(provider);
    }

    internal void AddProperty(IContextProvider provider, string[] path, ContextPropertyNode node)
    {
      var gen = new WrapperPropertyGenerator(provider, path, node);
      // The row goes into the category named by every path segment but the last. That category is
      // created with index -1 if it does not exist yet.
      string[] ancestory = path.Take(path.Length - 1).ToArray();
      var category = this.EnsureGenericCategory(ancestory, -1);
      category.AddGenerator(gen);
    }

    internal void RemoveProperties(IContextProvider provider)
    {
      // Finds rows of this provider anywhere below the root and detaches each from its parent
      // category. The categories themselves are left in place.
      var propertyGenerators = this.Descendants<WrapperPropertyGenerator>().Where(p => p.Provider == provider).ToArray();
      if (propertyGenerators == null || propertyGenerators.Length == 0)
        return;
      foreach (var gen in propertyGenerators)
      {
        var genCategory = gen.Parent as GenericCategoryGenerator;
        if (genCategory == null)
        {
          continue;
        }
        genCategory.RemoveGenerator(gen);
      }
    }

    public override void CompleteAllSubContexts(EditCompleteType completeType)
    {
      base.CompleteAllSubContexts(completeType);
      // Copies the list before calling EditComplete, so handlers may change the provider list
      // during the loop.
      foreach (var p in this.providers.ToArray())
      {
        p.EditComplete(completeType);
      }
    }

    private static Log log = new Log("Designers");

    private void OnProviderAfterEditComplete(IContextProvider sender, ContextProviderEditCompleteEventArgs args)
    {
    }

    private void OnProviderNodeChanged(IContextProvider sender, ContextProviderEventArgs args)
    {
      // Events from providers that are not registered here are ignored.
      if (!this.providers.Contains(sender))
        return;
      if (args.EventType == ContextProviderEventType.Add)
      {
        AddNode(sender, args);
      }
      else if (args.EventType == ContextProviderEventType.Delete)
      {
        // A category is kept while other providers still have properties under it; only the
        // sender's own properties are removed from it.
        var gen = this.Navigate(args.Path, false);
        if (gen is GenericCategoryGenerator)
        {
          //Means if there are any other providers that exist
          //with the same path then do not delete this category
          //This was done so that providers like service methods
          //can be swithced to override existing properties
          int otherProvidersCount = ((GenericCategoryGenerator)gen).Descendants<WrapperPropertyGenerator>().Where(p => p.Provider != sender).Count();
          if (otherProvidersCount > 0)
          {
            foreach (var own in ((GenericCategoryGenerator)gen).Descendants<WrapperPropertyGenerator>().Where(p => p.Provider == sender).ToArray())
            {
              var owner = own.Parent as GenericCategoryGenerator;
              if (owner != null)
                owner.RemoveGenerator(own);
            }
            return;
          }
        }

        // A null navigation result means the path is not in this tree, so nothing is removed.
        if (gen == null) // Delete is for a node not represented by this wrapper
        {
        }
        else if (gen.Parent == null || !(gen.Parent is GenericCategoryGenerator))
          throw new InvalidOperationException("Error in blender context provider's internal structure.");
        else
        {
          var parent = gen.Parent as GenericCategoryGenerator;
          // A deleted property, or a category with no other provider's rows under it, is detached
          // from its parent along with everything below it.
          parent.RemoveGenerator(gen);
        }
      }
      else if (args.EventType == ContextProviderEventType.Update)
      {
        // Updates don't rebuild anything. They only raise a structure-changed event for the
        // matching generator.
        var category = this.Navigate(args.Path, false);
        if (category != null)
        {
          this.OnStructureChanged(new CategoryGeneratorEventArgs(category, ContextProviderEventType.Update));
        }
      }
      else
        throw new InvalidOperationException("Unknown context provider event type.");
    }

    private void AddNode(IContextProvider provider, ContextProviderEventArgs args)
    {
      if (args == null || args.EventType != ContextProviderEventType.Add || args.Node == null)
        return;
      if (args.Node is ContextPropertyNode)
      {
        AddProperty(provider, args.Path, args.Node as ContextPropertyNode);
      }
      else if (args.Node is ContextCategoryNode)
      {
        // The new category is created first. Its current children are then added recursively by
        // replaying each as an Add event with the child's name appended to the path.
        var category = this.EnsureGenericCategory(args.Path, args.Node.Index, args.Node as ContextCategoryNode);
        var children = provider.GetChildrenNodes(args.Path) ?? new ContextNode[0];
        foreach (var child in children)
        {
          if (child == null)
          {
            continue;
          }
          this.AddNode(provider, new ContextProviderEventArgs(ContextProviderEventType.Add, args.Path.Concat(new string[] { child.Name }).ToArray(), child));
        }
      }
    }
  }
}
