/*
 * Common contract for designers: a quick-add handler, a toolbox tree that can be refreshed, and a
 * component-to-component function used as a preprocessor.
 */
using System;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Tree;

namespace NorbeTix.UI.Forms
{
    public interface IDesignerHandler
    {
        IFormQuickAddHandler QuickAddHandler { get; }
        ISilverNodeModel ToolboxModel { get; }

        Func<ISilverFormComponent, ISilverFormComponent> ComponentPreProcessor { get; }

        void RefreshToolboxModel();
    }
}
