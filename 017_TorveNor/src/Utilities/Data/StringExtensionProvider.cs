/*
 * Adds Length and Is empty members to strings, both passed true for hideInDesigners. Each works on
 * the target's ToString(), so a null target gives length 0 and counts as empty, and a non-string
 * target is measured by its text.
 */
namespace TorveNor.Utilities.Data
{
    internal class StringExtensionProvider : IDataExtensionProvider, IDataFilterProvider
    {

        private const string Property_Length = "Length";
        private const string Property_Empty = "Is empty";


        public IDataMemberAccessor[] Accessors
        {
            get
            {
                return new IDataMemberAccessor[]
                {
                    new StringLengthMemberAccessor(Property_Length, typeof(int), typeof(string), true),
                    new StringEmptyMemberAccessor(Property_Empty, typeof(bool), typeof(string), true)
                };
            }
        }

        public bool Filter(string name, string dataTypeName, bool isList, bool isExtension)
        {
            // Returns false only for members flagged as extensions.
            return !isExtension;
        }

        private class StringLengthMemberAccessor : BaseExtensionDataAccessor
        {
            public StringLengthMemberAccessor(string name, System.Type dataType, System.Type declaringType, bool hideInDesigners) : base(name, dataType, declaringType, hideInDesigners)
            {
            }

            public override object GetValue(object target)
            {
                // Boxed as an int, matching the typeof(int) declared for this member.
                return target == null ? 0 : target.ToString().Length;
            }
        }

        private class StringEmptyMemberAccessor : BaseExtensionDataAccessor
        {
            public StringEmptyMemberAccessor(string name, System.Type dataType, System.Type declaringType, bool hideInDesigners) : base(name, dataType, declaringType, hideInDesigners)
            {
            }

            public override object GetValue(object target)
            {
                // Whitespace is not empty here: a single space has length 1 and returns false.
                return target == null || target.ToString().Length == 0;
            }
        }

    }
}
