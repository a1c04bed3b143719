/*
 * A combo control whose only change from SilverCombo is that GetOutputType reports MultipleSelect,
 * so its output is declared as a multiple selection.
 */
using System.Collections.Generic;
using System.ServiceModel;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Data.Metadata;
using TorveNor.ServiceLayer;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Properties;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties.Attributes;
using NorbeTix.FormDesignerModel;
using TorveNor.Data.DataTypes;
using NorbeTix.UI.Core.FormDesignerModel;

namespace Welnotec.Components
{
    public class SilverMultiSelectDropDown : SilverCombo
    {

        public override OutputSelectionType GetOutputType()
        {
            return OutputSelectionType.MultipleSelect;
        }



    }
}
