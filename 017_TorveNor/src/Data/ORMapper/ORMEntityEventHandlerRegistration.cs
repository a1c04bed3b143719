namespace TorveNor.Data.ORMapper
{
    /// <summary>
    /// Registration class that allows for IORMEntityEventHandlers to be registered dynamically.
    /// The class is a singleton so that it is easily accessible from any location.
    /// </summary>
    public class ORMEntityEventHandlerRegistration : RegistrationBase<IORMEntityEventHandler>
    {
        /// <summary>
        /// Private constructor to ensure this class cannot be instantiated outside of the singleton.
        /// </summary>
        private ORMEntityEventHandlerRegistration() : base(true) { }

        /// <summary>
        /// Gets the singleton instance of this registration class.
        /// </summary>
        /// <value>The instance.</value>
        public static ORMEntityEventHandlerRegistration Instance
        {
            // The instance is created by a static initializer, so every caller shares one
            // registration list for the life of the process.
            get { return ORMEntityEventHandlerRegistration.instance; }
        }

        /// <summary>
        /// Private singleton instance of this class.
        /// </summary>
        private static ORMEntityEventHandlerRegistration instance = new ORMEntityEventHandlerRegistration();
    }
}
