using TorveNor.Design.Flow.CoreSteps.EMail;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow.CoreSteps.Email
{
    /// <summary>
    /// The data types the mail steps declare their inputs and outputs with. Each read gives a new
    /// instance, so callers may change it.
    /// </summary>
    public static class FrameworkType
    {
        public static DecisionsType Text => new QuameVex(typeof(string));

        public static DecisionsType Int => new QuameVex(typeof(int));

        public static DecisionsType Boolean => new QuameVex(typeof(bool));

        public static DecisionsType Email => new QuameVex(typeof(TorveNor.Design.Flow.CoreSteps.EMail.Email));

        public static DecisionsType EmailHeader => new QuameVex(typeof(TorveNor.Design.Flow.CoreSteps.EMail.EmailHeader));

        /// <summary>
        /// The array type of the given type, e.g. EmailHeader[] for EmailHeader.
        /// </summary>
        public static DecisionsType ToListType(this DecisionsType type)
        {
            return new QuameVex(type.GetNativeType().MakeArrayType());
        }
    }
}
