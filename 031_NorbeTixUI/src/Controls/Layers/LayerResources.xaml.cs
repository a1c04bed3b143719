/*
 * A single private instance is created when the type is first used, and it loads the XAML resource
 * dictionary. The static properties look up the layer and window styles by key in it.
 */
using System.Windows;
using System.Windows.Controls;

namespace NorbeTix.UI.Controls.Layers
{
    public partial class LayerResources : UserControl
    {
        private static LayerResources instance = new LayerResources();

        private LayerResources()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The as-cast gives null if the key is missing or names something that is not a Style.
        /// </summary>
        internal static Style SilverLayerStyle { get { return instance.Resources["SilverLayerStyle"] as Style; } }
        internal static Style SilverWindowStyle { get { return instance.Resources["SilverWindowStyle"] as Style; } }
        internal static Style SilverWindowContentStyle { get { return instance.Resources["SilverWindowContentStyle"] as Style; } }
    }
}
