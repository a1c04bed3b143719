/*
 * Upload-area variant of the multi-file upload control. It keeps the inherited button type
 * behaviour but hides that setting in the property editor, and it reports ShowKeyTriggers as
 * false.
 */
using NorbeTix.FormDesignerModel;
using NorbeTix.Design;
using TorveNor.Data.ORMapper.PropertyAttributes;
using TorveNor.Design.Properties;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties.Attributes;
using NorbeTix.UI.Core.FormDesignerModel;
using TorveNor.Design.ConfigurationStorage;
using NorbeTix.UI.Utilities;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Services.FileReference;
using TorveNor.Data.Metadata;

namespace Welnotec.Components
{
    public class SilverMultiFileUploadArea : SilverMultiFileUpload
    {
        #region Server-Side Properties
      


        [TorveNor.Design.Properties.PropertyHidden()]
        public override MultiFileUploadButtonType ButtonType
        {
            get
            {
                return base.ButtonType;
            }
            set
            {
                base.ButtonType = value;
            }
        }
        /// <summary>
        /// Getter-only override returning a constant, so key triggers read as off whatever the base
        /// would return.
        /// </summary>
        [TorveNor.Design.Properties.PropertyHidden()]
        public override bool ShowKeyTriggers { get { return false; } }
        #endregion
    }
}
