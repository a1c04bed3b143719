/*
 * Exposes a single shared instance of this RegistrationBase<IObjectDumpDescriber> subclass,
 * created once at type initialization.
 */
namespace TorveNor.Utilities.Data
{
    public class ObjectDumpDescriberFactory : RegistrationBase<IObjectDumpDescriber>
    {
        static ObjectDumpDescriberFactory instance = new ObjectDumpDescriberFactory();
        public static ObjectDumpDescriberFactory Instance
        {
            get { return instance; }
        }
    }
}
