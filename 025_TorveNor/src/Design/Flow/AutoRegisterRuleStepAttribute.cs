using System;
using System.Linq;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// Indicates that the class is a decision rule step.  This means that the class will be available
    /// to be placed on a rule flow, and that decision principles of the "anchor type" will be able jump
    /// to this decision step when it hasn't been given a routing.
    /// </summary>
    /// <example>
    /// [AutoRegisterRuleStep("Circle area difference", typeof(Circle), "Examples")]
    /// public class CalculateAreaDifferenceOfCircle : AbstractRuleStep { ... }
    /// </example>
    /// <remarks>
    /// This attribute should be used to flag a step intended to be used within a rule flow; rather than going to the
    /// trouble of creating a process flow with these steps, a class can be flagged as an automatically registerable rule
    /// step, and have as many checks as desired.<para>To make a class a decision step you need to define an export for your service registry file.
    /// See <xref href="creating-steps#Adding_a_step_to_the_service_registry"/> for additional details.</para>
    /// </remarks>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AutoRegisterRuleStepAttribute : AutoRegisterElementAttribute
	{
        private String _name;
        private String[] _categories;
        private Type _anchorType;
        private Boolean _anchorTypeIsList;

        /// <summary>
        /// The display name of the step.
        /// </summary>
        public String Name
        {
            get
            {
                return _name;
            }
            
            private set
            {
                _name = value;
            }
        }

        /// <summary>
        /// The list of categories to show the step in in the step palette in the rule editor. 
        /// A rule step can appear in multiple categories.
        /// </summary>
        public String[] Categories
        {
            get
            {
                return _categories;
            }

            private set
            {
                _categories = value;
            }
        }

        /// <summary>
        /// The Type that will serve as the entry decisions grouped via this bucket.  When the rule is finished, and no on reaches its end, the rule will attempt to run
        /// the bucket associated with the type of the "anchor" data.
        /// </summary>
        public Type AnchorType
        {
            get
            {
                return _anchorType;
            }

            private set
            {
                _anchorType = value;
            }
        }

        /// <summary>
        /// Whether the anchor type is actually a list (e.g. Client[] instead of Client)
        /// </summary>
        public Boolean AnchorTypeIsList
        {
            get
            {
                return _anchorTypeIsList;
            }

            private set
            {
                _anchorTypeIsList = value;
            }
        }

        /// <summary>
        /// Instantiates a new instance of AutoRegisterRuleStepAttribute
        /// </summary>
        /// <param name="name"></param>
        /// <param name="anchorType"></param>
        /// <param name="categories"></param>
        public AutoRegisterRuleStepAttribute(String name, Type anchorType, params String[] categories)
            : this(name, anchorType, false, categories)
        {
        }

        /// <summary>
        /// Instantiates a new instance of AutoRegisterRuleStepAttribute
        /// </summary>
        /// <param name="name"></param>
        /// <param name="anchorType"></param>
        /// <param name="anchorTypeIsList"></param>
        /// <param name="categories"></param>
        public AutoRegisterRuleStepAttribute(String name, Type anchorType, Boolean anchorTypeIsList, params String[] categories)
        {
            // All three arguments are required; a rule step without a name, an anchor type or at
            // least one non-empty category is rejected when the attribute is constructed.
            if (String.IsNullOrEmpty(name))
                throw new ArgumentNullException("name");
            // The array is accepted if any single entry is non-empty, so entries like {"",
            // "Examples"} pass and the empty entry is kept.
            if (categories == null || categories.Length == 0 || categories.All(c => String.IsNullOrEmpty(c)))
                throw new ArgumentNullException("categories");
            if (anchorType == null)
                throw new ArgumentNullException("anchorType");

            Name = name;
            AnchorType = anchorType;
            AnchorTypeIsList = anchorTypeIsList;
            Categories = categories;
        }
    }
}
