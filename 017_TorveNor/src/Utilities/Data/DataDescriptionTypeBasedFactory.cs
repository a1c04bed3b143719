/*
 * Base for factories that describe one fixed CLR type. The constructor rejects null and keeps the
 * type in a protected field for subclasses. Member types are looked up through the data member
 * accessors for that type.
 */
namespace TorveNor.Utilities.Data;

/// <summary>
/// Abstract factory for data descriptions based on types.
/// </summary>
public abstract class DataDescriptionTypeBasedFactory : DataDescriptionFactory
{
    /// <summary>
    /// Data type.
    /// </summary>
    protected readonly Type type;

    /// <summary>
    /// Construct the class with a type.
    /// </summary>
    /// <param name="type"></param>
    protected DataDescriptionTypeBasedFactory(Type type)
    {
        if (type == null)
        {
            throw new ArgumentNullException("type");
        }
        this.type = type;
    }

    /// <summary>
    /// Contained Data Type
    /// </summary>
    internal Type DataType { get { return type; } }
    

    /// <summary>
    /// Gets the data type of the named member.
    /// </summary>
    internal virtual Type GetMemberType(string member, bool throwError = true)
    {
        // Looks the member up only on the stored type, without the extension or Nullable fallbacks
        // that the native factory's GetValue uses. With throwError false, a missing member gives
        // null.
        DataMemberAccessor mi = DataUtilities.GetDataMemberAccessor(type, member);
        if (mi == null)
        {
            if (throwError)
            {
                throw new InvalidOperationException(String.Format("Member '{0}' not found.", member));
            }
            else
            {
                return null;
            }
        }
        return mi.DataType;
    }
}
