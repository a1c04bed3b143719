using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Utilities.FormDesignerModel.PropertyEditors;
using NorbeTix.UI.Utilities;
using TorveNor;
using TorveNor.Data.DataTypes;
using TorveNor.Data.ObjectBrokerClasses.Validation;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Security;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.FileStore;
using TorveNor.ServiceLayer.Services.FileReference;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer;
using System.Xml.Serialization;
using static TorveNor.ServiceLayer.Services.FileReference.FileReferenceService;
using NorbeTix.UI.Core.Controllers;
using NorbeTix.UI.Core.Forms;
using TorveNor.Utilities;

namespace Welnotec.Components
{
	public partial class SilverFileDownload : BaseFileDownloadControl, IComponentQuickEdit, IComponentReplacement, IControlDataToClientDataConverter,  IGetFileDetails, ISilverFormDataConsumer, IDataConsumer
	{      
    }
}
