using System;

namespace TorveNor.Design.Form
{
    /// <summary>
    /// The category a form content class is listed in.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class ContentCategoryAttribute : Attribute
    {
        public const string FORM_BRICKS = "Form Bricks";

        public ContentCategoryAttribute(string category)
        {
            Category = category;
        }

        public string Category { get; }
    }
}
