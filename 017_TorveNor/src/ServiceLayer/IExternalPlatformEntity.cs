/*
 * An external entity that is also a validation source, with hooks before and after save and
 * delete.
 */
using TorveNor.Design.Properties;

namespace TorveNor.ServiceLayer
{
    public interface IExternalPlatformEntity : IPlatformEntity, IValidationSource
    {
        void BeforeSave();
        void AfterSave();
        void BeforeDelete();
        void AfterDelete();
    }
}
