/*
 * Child window that shows one category subtree in its own tree and answers provider lookups for
 * the control the popup was opened from. Each lookup first finds the IProviderContainer attached
 * to the proxy object. When none is found it returns false, default or null. Otherwise it asks
 * that container and, if the container returns nothing, falls back to objects provided directly on
 * the proxy.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

using NorbeTix.UI.Controls.PropertyGrid.Model;
using NorbeTix.UI.Tree;
using NorbeTix.UI.Core;

using TorveNor.Design.Properties;
using NorbeTix.UI.Providers;


namespace NorbeTix.UI.Controls.PropertyGrid.Model
{
    public partial class PopupEditorContainer : SilverChildWindow, IProviderContainer
    {
        private CategoryNode node;
        private DependencyObject providerProxy;

        public PopupEditorContainer(CategoryNode node, DependencyObject providerProxy)
            : base()
        {
            // Must run first so that the tree field from the markup exists before the root node is
            // assigned.
            InitializeComponent();

            if ((this.node = node) == null)
                throw new ArgumentNullException("node");
            if ((this.providerProxy = providerProxy) == null)
                throw new ArgumentNullException("providerProxy");

            this.DefaultWindowSize = new System.Windows.Size(480, 640);
            this.CanMaximize = false;
            this.CanResize = true;
            this.CanClose = true;

            // The title shows the category path, for example Layout and Border give "Layout \
            // Border".
            this.WindowTitle = string.Join(" \\ ", node.NodePath);
            this.tree.RootModelNode = node;
        }

        #region IProviderContainer Members

        public bool HasProvidedObject(Type type)
        {
            // Without a container on the proxy the answer is false, even if the proxy itself
            // provides the type.
            IProviderContainer c = Providers.Extenders.GetProvidedStuff<IProviderContainer>(providerProxy);
            if (c != null)
            {
                bool has = c.HasProvidedObject(type);
                if (!has)
                {
                    has = (this.GetProvidedObject(type) != null);
                }
                return has;
            }
            return false;
        }

        public T GetProvidedObject<T>()
        {
            IProviderContainer c = Providers.Extenders.GetProvidedStuff<IProviderContainer>(providerProxy);
            if (c != null)
            {
                T ob = c.GetProvidedObject<T>();
                if (ob == null)
                {
                    ob = Providers.Extenders.GetProvidedStuff<T>(providerProxy);
                }
                return ob;
            }
            return default(T);
        }

        public object GetProvidedObject(Type type)
        {
            IProviderContainer c = Providers.Extenders.GetProvidedStuff<IProviderContainer>(providerProxy);
            if (c != null)
            {
                object ob = c.GetProvidedObject(type);
                if (ob == null)
                {
                    try
                    {
                        // Calls the generic GetProvidedStuff with the runtime type. Any failure in
                        // the method lookup or the call yields null instead of an exception.
                        System.Reflection.MethodInfo method = typeof(Providers.Extenders).GetMethod("GetProvidedStuff").MakeGenericMethod(type);
                        ob = method.Invoke(null, new object[] { providerProxy });
                    }
                    catch
                    {
                        ob = null;
                    }
                }
                return ob;
            }
            return null;
        }

        #endregion

        private void OnDoneButtonClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
