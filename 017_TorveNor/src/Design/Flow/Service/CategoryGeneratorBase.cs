/*
 * The base for internal category generators. It passes a label to GenericCategoryGenerator and
 * stores an optional parent generator in Parent. The parameterless form uses a null parent and an
 * empty label.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Internal;

namespace TorveNor.Design.Flow.Service
{
    internal abstract class CategoryGeneratorBase : GenericCategoryGenerator
    {
        protected CategoryGeneratorBase()
            : this((TorveNor.Design.Properties.Internal.ICategoryGenerator)null, string.Empty)
        {
        }

        protected CategoryGeneratorBase(ICategoryGenerator parent, string label)
            : base(label)
        {
            Parent = parent;
        }
    }
}
