/*
 * A container reports whether it provides a type and returns that object, either generically or by
 * Type.
 */
namespace NorbeTix.UI.Providers
{
    public interface IProviderContainer
    {
        bool HasProvidedObject(System.Type type);
        T GetProvidedObject<T>();
        object GetProvidedObject(System.Type type);
    }

    public interface IProvider<T>
    {
        T GetProvidedStuff();
    }
}
