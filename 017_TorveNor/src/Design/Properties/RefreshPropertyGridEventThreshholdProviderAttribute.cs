/*
 * Attaches an integer threshold to a class or interface. Several may be applied, they are
 * inherited, and the value is fixed at construction.
 */
using System;

namespace TorveNor.Design.Properties
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, AllowMultiple = true, Inherited = true)]
    public class RefreshPropertyGridEventThreshholdProviderAttribute : Attribute
    {
        public RefreshPropertyGridEventThreshholdProviderAttribute(int threshhold)
        {
            Threshhold = threshhold;
        }

        public int Threshhold { get; }
    }
}
