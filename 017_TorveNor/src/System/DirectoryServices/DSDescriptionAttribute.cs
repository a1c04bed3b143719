/*
 * Description attribute that, on its first read, copies the base description into
 * DescriptionValue.
 */
using System;
using System.ComponentModel;

namespace System.DirectoryServices {
    
    [AttributeUsageAttribute(AttributeTargets.All)]
    public class DSDescriptionAttribute : DescriptionAttribute {
        bool replaced;
        public DSDescriptionAttribute(string description) : base(description) { }
        public override string Description {
            get {
                // The replaced flag makes that copy happen only once per attribute instance.
                if (!replaced) {
                    replaced = true;
                    DescriptionValue = base.Description;
                }
                return base.Description;
            }
        }
    }
}
