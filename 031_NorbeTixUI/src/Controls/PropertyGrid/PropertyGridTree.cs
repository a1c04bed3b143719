/*
 * Shows an object's properties as a tree and acts as an object editor. The three-argument
 * Initialize stores the editor context and information, wraps the context provider in a
 * PropertyGridModel that copies the IsEmbedded flag, and passes that model to Initialize(model).
 * When HideTopLevelGroup is set and the model's children load asynchronously and are not yet
 * ready, choosing the root waits for their Initialized event; in every other case the root is
 * chosen at once. SetupPropertyGrid makes the only top-level node the root when there is exactly
 * one. Dispose clears the stored references and removes the Initialized handler.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Controls.Timber;
using NorbeTix.UI.Themes;
using NorbeTix.UI.Core;
using NorbeTix.UI.Tree;
using NorbeTix.UI.Controls.PropertyGrid.Model;
using NorbeTix.UI.Contexts;
using TorveNor.Design.Properties;

namespace NorbeTix.UI.Controls.PropertyGrid
{
    public sealed class PropertyGridTree : SilverTree, IObjectEditor
    {
        public PropertyGridTree()
            : base()
        {
            this.IsTabStop = true;
            // Applies the default theme style key; the other constructors fall back to this same
            // key when given null.
            ThemeManager.SetStyleKey( this, "PropertyGrid_OnDark" );

            AutoExpandNewNodes = true;
        }

        public PropertyGridTree( string styleKey )
            : base()
        {
            this.IsTabStop = true;
            // A null key falls back to the same default key as the parameterless constructor.
            ThemeManager.SetStyleKey( this, styleKey ?? "PropertyGrid_OnDark" );
            AutoExpandNewNodes = true;
        }

        public PropertyGridTree( Style style )
            : base()
        {
            // An explicit Style replaces the theme key lookup entirely; only a null style uses the
            // default key.
            if ( style == null )
                ThemeManager.SetStyleKey( this, "PropertyGrid_OnDark" );
            else
                this.Style = style;

            this.IsTabStop = true;
            AutoExpandNewNodes = true;
        }

        /// <summary>
        /// Only the three-argument Initialize sets these two fields, and they are handed back
        /// through the IObjectEditor members below.
        /// </summary>
        private ISilverContext editorSilverContext = null;
        private EditorInformation editorInformation = null;
        /// <summary>
        /// Kept so that OnNodeModelInitialized can check that the event came from the current
        /// model, and so that Dispose can remove that handler.
        /// </summary>
        private ISilverNodeModel nodeModel = null;

        private bool hideTopLevelGroup = false;
        /// <summary>
        /// When set and the model has a single top-level node, that node becomes the root instead of the model itself.
        /// </summary>
        public bool HideTopLevelGroup
        {
            get { return this.hideTopLevelGroup; }
            set { this.hideTopLevelGroup = value; }
        }

        /// <summary>
        /// Copied onto the PropertyGridModel only when Initialize runs, so it must be set before
        /// Initialize to have any effect.
        /// </summary>
        private bool isEmbedded = false;

        public bool IsEmbedded
        {
            get { return this.isEmbedded; }
            set { this.isEmbedded = value; }
        }

        ISilverContext IObjectEditor.SilverContext
        {
            get
            {
                return this.editorSilverContext;
            }
        }

        TorveNor.Design.Properties.IContextProvider IObjectEditor.ContextProvider
        {
            get
            {
                // The provider is read from the current root node, which can be the promoted child
                // rather than the model when HideTopLevelGroup applies; a root that does not
                // implement IContextProviderNode yields null.
                if ( this.RootModelNode != null && this.RootModelNode is IContextProviderNode )
                    return ((IContextProviderNode)this.RootModelNode).ContextProvider;

                return null;
            }
        }

        TorveNor.Design.Properties.EditorInformation IObjectEditor.EditorInformation
        {
            get
            {
                return this.editorInformation;
            }
        }


        /// <summary>
        /// Both accessors drop the handler, so subscribers to Completed are never called by this
        /// control.
        /// </summary>
        event Action<IObjectEditor> IObjectEditor.Completed
        {
            // NOT USED
            add
            {
            }

            remove
            {
            }
        }

        public void Initialize( ISilverContext context, TorveNor.Design.Properties.IContextProvider provider, EditorInformation information )
        {
            this.editorSilverContext = context;
            this.editorInformation = information;
            this.nodeModel = new PropertyGridModel( provider ) {
                IsEmbedded = this.IsEmbedded
            };
            // Goes through the same root selection as a model passed in directly, including the
            // wait for async children.
            this.Initialize( this.nodeModel );
        }


        public void Initialize( ISilverNodeModel model )
        {
            this.nodeModel = model;
            if ( this.HideTopLevelGroup )
            {
                // The number of top-level nodes decides the root, so async children must finish
                // loading before SetupPropertyGrid can count them.
                if ( model.Children is ISilverTreeAsyncModel && ( !((ISilverTreeAsyncModel)model.Children).IsInitialized) )
                {
                    // need to check to see if it is initialized
                    ((ISilverTreeAsyncModel)model.Children).Initialized += this.OnNodeModelInitialized;
                    ((ISilverTreeAsyncModel)model.Children).Initialize();
                }
                else
                    this.SetupPropertyGrid( model );
            }                
            else
                this.SetupPropertyGrid( model );
        }

        /// <summary>
        /// Handles a late event only when the sender is still the current model's children, so an
        /// event from a model replaced by a later Initialize does not overwrite the root.
        /// </summary>
        private void OnNodeModelInitialized( object sender, EventArgs e )
        {
            var treeModel = sender as ISilverTreeModel;
            if ( treeModel != null && this.nodeModel != null && treeModel == this.nodeModel.Children )
                this.SetupPropertyGrid( this.nodeModel );
        }

        private void SetupPropertyGrid(ISilverNodeModel nodeModel)
        {
            // For example, a model with one top-level group shows that group as the root; with
            // zero or two or more nodes, the model itself stays the root.
            if ( this.HideTopLevelGroup && nodeModel.Children.Nodes.Length == 1 )
                this.RootModelNode = nodeModel.Children.Nodes[ 0 ];
            else
                this.RootModelNode = nodeModel;
        }

        protected override void Dispose( bool isDisposing )
        {
            base.Dispose( isDisposing );
            // The base class is disposed first, then the references are dropped; the handler is
            // removed only when the children are an async model, which is the only case where it
            // was added.
            if ( isDisposing )
            {
                this.editorSilverContext = null;
                this.editorInformation = null;
                if ( this.nodeModel != null )
                {
                    if ( this.nodeModel.Children is ISilverTreeAsyncModel )
                        ((ISilverTreeAsyncModel)this.nodeModel.Children).Initialized -= this.OnNodeModelInitialized;
                    this.nodeModel = null;
                }
            }
        }
    }
}
