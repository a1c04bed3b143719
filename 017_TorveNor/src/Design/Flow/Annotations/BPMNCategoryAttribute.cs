/*
 * Attribute that holds a category string given at construction and exposes it read-only through
 * Category.
 */
using System;

namespace TorveNor.Design.Flow.Annotations
{
    public class BPMNCategoryAttribute : Attribute
    {
        private string category;

        public BPMNCategoryAttribute(string category)
        {
            this.category = category;
        }

        public string Category
        {
            get
            {
                return category;
            }
        }
    }
}
