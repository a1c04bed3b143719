using System;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// Indicates that the method should be automatically registered as a call method step. This means that the method will be displayable 
    /// in flows with a call method step.  This attribute is normally used in concert with the <see cref="AutoRegisterMethodsOnClassAttribute"/>.
    /// </summary>
    /// <example>
    /// [AutoRegisterMethod]
    /// static public bool DoesDividePerfectly(int dividend, int dividor)
    /// {
    ///     return dividend % dividor == 0;
    /// }
    /// 
    /// [AutoRegisterMethod(registerAsDefaultForData: true)]
    /// static public bool IsOdd(int number)
    /// {
    ///     return number % 2 != 0;
    /// }
    /// </example>
    /// <seealso cref="StepImplementations.CallMethodStep"/>
	/// <seealso cref="ThrowsExceptionAttribute"/>
    [AttributeUsage(AttributeTargets.Method)]
	public class AutoRegisterMethodAttribute : System.Attribute
	{
        String name;
        String[] category;

        /// <param name="name">The name by which the method is displayed. If not given, the name of the method will be used.</param>
        /// <param name="registerAsDefaultForData">Normally only one dependent method can be registered for a given method, 
        /// marking it as default overrides this restriction and allows more than one method to be registered.</param>
        public AutoRegisterMethodAttribute(String name, bool registerAsDefaultForData = false) 
            : this(name, new string[] { }, registerAsDefaultForData)
        {
        }

        /// <param name="category">The category in which the method will be displayed in the step palette.</param>
        /// <param name="registerAsDefaultForData">Normally only one dependent method can be registered for a given method, 
        /// marking it as default overrides this restriction and allows more than one method to be registered.</param>
        public AutoRegisterMethodAttribute(String[] category, bool registerAsDefaultForData = false)
            : this(String.Empty, category, registerAsDefaultForData)
        {
        }

        /// <summary>
        /// Declared between constructors but set by every constructor path through the
        /// three-argument overload.
        /// </summary>
        bool registerAsDefaultForData = false;

        /// <param name="name">The name by which the method is displayed. If not given, the name of the method will be used.</param>
        /// <param name="category">The category in which the method will be displayed in the step palette.</param>
        /// <param name="registerAsDefaultForData">Normally only one dependent method can be registered for a given method, 
        /// marking it as default overrides this restriction and allows more than one method to be registered.</param>
        public AutoRegisterMethodAttribute(String name, String[] category, bool registerAsDefaultForData = false)
        {
            this.name = name;
            this.category = category;
            this.registerAsDefaultForData = registerAsDefaultForData;
        }

        public String Name
        {
            get
            {
                return name;
            }
        }

        public String[] Category
        {
            get
            {
                return category;
            }
        }

        /// <summary>
        /// Normally only one dependent method can be registered for a given method.Marking it as default overrides this restriction and allows more than one method to be registered.
        /// </summary>
        public Boolean RegisterAsDefaultForData
	    {
            get
            {
                return registerAsDefaultForData;
            }
        }

    }
}
