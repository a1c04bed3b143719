namespace TorveNor.Design.Properties
{
    #region

    using System.Reflection;

    using Attributes;
    using Attributes.CoreImpl;

    #endregion

    /// <summary>
    /// Attribute specifying this property should be hidden from editor
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Property | System.AttributeTargets.Field, AllowMultiple = true, Inherited=true)]
    public sealed class PropertyHiddenAttribute : AbstractPropertyHiddenAttribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyHiddenAttribute"/> class.
        /// </summary>
        public PropertyHiddenAttribute()
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyHiddenAttribute"/> class.
        /// </summary>
        /// <param name="hiddenInMapping">if set to <c>true</c> [hidden in mapping].</param>
        public PropertyHiddenAttribute(bool hiddenInMapping)
        {
            // The parameterless constructor leaves this false, so the property is then hidden in
            // the editor but not in mapping.
            this.hiddenInMapping = hiddenInMapping;
        }

        /// <summary>
        /// Indicates whether the property is hidden
        /// </summary>
        /// <param name="target">The target object (can be null).</param>
        /// <param name="info">The info.</param>
        /// <returns>
        /// The hiddenness of the attribute
        /// </returns>
        /// <remarks>
        /// True if hidden, false if not.
        /// </remarks>
        public override bool IsHidden(object target, MemberInfo info)
        {
            // Hidden without condition, whatever the target or member.
            return true;
        }

        /// <summary>
        /// Determines whether [is hidden in mapping].
        /// </summary>
        /// <returns></returns>
        public override bool IsHiddenInMapping()
        {
            // Mapping visibility is the only setting that varies.
            return hiddenInMapping;
        }

        /// <summary>
        /// Defaults to false.
        /// </summary>
        private bool hiddenInMapping;

    }
}
