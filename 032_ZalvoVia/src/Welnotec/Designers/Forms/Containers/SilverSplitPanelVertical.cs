/*
 * Declares a split panel that adds nothing of its own; all storage, reading and panel handling
 * come from SilverSplitPanelBase.
 */
namespace Welnotec.Designers.Forms.Containers
{
    #region

    using NorbeTix.UI.Forms;
    using TorveNor.Design.ConfigurationStorage;
    using TorveNor.Design.ConfigurationStorage.Attributes;
    using TorveNor.Design.Properties;
    using Welnotec.Components;

    #endregion

    public class SilverSplitPanelVertical : SilverSplitPanelBase
    {
    } // end of class SilverSplitPanelVertical
}
