/*
 * Picker models that wrap a settings object and serialize themselves to JSON, for example so a
 * view can embed them. The subclasses only narrow the settings type accepted by the constructor,
 * and the runtime class name travels along as TypeName.
 */
using System.Web;
using TorveNor.Design.Properties.Attributes;
using Newtonsoft.Json;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using ZalvoVia.Mvc.Host.Models.PropertyGrid;

namespace ZalvoVia.Mvc.Host.Models.EntityPicker
{
    public class DefaultEntityPickerModel
    {
        public DefaultEntityPickerModel(EntityPickerSettings settings)
        {
            Settings = settings;
        }

        public EntityPickerSettings Settings { get; private set; }

        public string TypeName {
            get {
                // GetType returns the runtime type, so a FolderPickerModel reports
                // "FolderPickerModel" rather than the base class name.
                return GetType().Name;
            }
        }

        public override string ToString()
        {
            // Serializes the public properties, Settings and TypeName, with Newtonsoft defaults.
            return JsonConvert.SerializeObject(this);
        }
    }

    public class DecisionsTypePickerModel : DefaultEntityPickerModel {
        public DecisionsTypePickerModel(DecisionsTypePickerSettings settings)
            : base(settings)
        {
        }
    }

    public class ElementRegistrationPickerModel : DefaultEntityPickerModel {
        public ElementRegistrationPickerModel(ElementRegistrationPickerSettings settings)
            : base(settings)
        {
        }
    }

    public class FolderPickerModel : DefaultEntityPickerModel
    {
        public FolderPickerModel(EntityPickerSettings settings)
            : base(settings)
        {
        }
    }
}
