/*
 * Attribute that holds one category string, given at construction and exposed read-only through
 * Category without change.
 */
using System;

namespace TorveNor.Design.Flow.BPMN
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
            get { return category; }
        }
    }
}
