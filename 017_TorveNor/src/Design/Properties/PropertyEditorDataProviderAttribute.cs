/*
 * Abstract editor attribute that also supplies per-target data to its editor through
 * GetEditorData. Subclasses compute that dictionary from the edited object and member.
 * GetMemberValue helps them read a named property of the target by reflection, including static
 * and non-public properties.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace TorveNor.Design.Properties
{
    public abstract class PropertyEditorDataProviderAttribute : PropertyEditorAttribute
    {
        protected PropertyEditorDataProviderAttribute(string className) : base(className)
        {
        }

        protected PropertyEditorDataProviderAttribute(string className, double height) : base(className, height)
        {
        }

        protected PropertyEditorDataProviderAttribute(string className, string mvcViewName) : base(className, mvcViewName)
        {
        }
        protected PropertyEditorDataProviderAttribute(string className, string mvcViewName, double height) : base(className, mvcViewName, height)
        {
        }
        
        /// <summary>
        /// Called with the object being edited and the member's information; the returned keys and
        /// values are what the editor receives.
        /// </summary>
        public abstract Dictionary<string, object> GetEditorData(Object target, MemberInformation member);

        protected static T GetMemberValue<T>(object target, string memberName, bool throwIfError = true)
        {
            try
            {
                // Exact, case-sensitive name match on properties only; fields of that name are
                // ignored, and the first match is used.
                MemberInfo[] members = target.GetType().FindMembers(MemberTypes.Property,
                                            BindingFlags.Static |
                                            BindingFlags.Instance |
                                            BindingFlags.Public |
                                            BindingFlags.NonPublic,
                    ((m, c) => (m.Name == (string)c && m is PropertyInfo)), memberName);

                if (members.Length == 0)
                {
                    if (throwIfError)
                        throw new LoggedException("No members found with name: " + memberName);

                    return default(T);
                }

                // A value that does not cast to T, or a null cast to a value-type T, throws here
                // and is handled by the catch like any other failure.
                return (T)((PropertyInfo)members[0]).GetValue(target, null);
            }
            catch (Exception ex)
            {
                // With throwIfError false, every failure, including a null target, returns
                // default(T) instead of throwing.
                if (throwIfError)
                    throw new LoggedException("Error getting member value with name: " + memberName, ex);

                return default(T);
            }
        }
    }
}
