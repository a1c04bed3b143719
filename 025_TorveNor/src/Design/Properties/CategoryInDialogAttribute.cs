/*
 * Declares category-dialog attributes. The abstract base holds a path, asks subclasses for
 * per-target IsInDialog and IsCollapsed answers, and its static GetAttributes collects every
 * derived instance on a type, inherited ones included. CategoryInDialogAttribute is the fixed
 * form, whose answers come from its InDialog and Collapsed properties.
 */
using System;
using System.Linq;

namespace TorveNor.Design.Properties
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public abstract class AbstractCategoryInDialogAttribute : Attribute
    {
        public string[] Path { get; private set; }

        public AbstractCategoryInDialogAttribute(string[] path)
        {
            this.Path = path;
        }

        public abstract bool IsInDialog(object target);

        public abstract bool IsCollapsed(object target);

        internal static AbstractCategoryInDialogAttribute[] GetAttributes(object target)
        {
            return target == null ? new AbstractCategoryInDialogAttribute[0] : GetAttributes(target.GetType());
        }
        /// <summary>
        /// Searching by the abstract base type matches every derived attribute, so callers get all
        /// subclasses in one array; a null type yields an empty array.
        /// </summary>
        internal static AbstractCategoryInDialogAttribute[] GetAttributes(Type type)
        {
            return type == null ? new AbstractCategoryInDialogAttribute[0] :
                (from a in (type.GetCustomAttributes(typeof(AbstractCategoryInDialogAttribute), true) ?? new object[0])
                 where a != null
                 select a).OfType<AbstractCategoryInDialogAttribute>().ToArray(); ;
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class CategoryInDialogAttribute : AbstractCategoryInDialogAttribute
    {
        public bool InDialog { get; set; }
        public bool Collapsed { get; set; }

        /// <summary>
        /// By default the category is placed in a dialog and left expanded; named arguments such as
        /// Collapsed = true change this.
        /// </summary>
        public CategoryInDialogAttribute(params string[] path) : base(path) 
        {
            this.InDialog = true;
            this.Collapsed = false;
        }

        /// <summary>
        /// The target is ignored, because the answer is fixed where the attribute is declared.
        /// </summary>
        public override bool IsInDialog(object target)
        {
            return this.InDialog;
        }

        public override bool IsCollapsed(object target)
        {
            return this.Collapsed;
        }
    }
}
