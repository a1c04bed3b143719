namespace TorveNor.ServiceLayer.Services.SSO
{
    /// <summary>
    /// A class for registering and accessing custom sso handlers. All DLL's
    /// that should register a custom sso handler should do it through this class
    /// in their static initializers.
    /// </summary>
    public class SSOHandlerRegistry
    {
        /// <summary>
        /// Only one handler is kept; a later registration replaces the earlier one.
        /// </summary>
        private static string handlerTypeName;

        public static string HandlerTypeName
        {
            get { return handlerTypeName; }
        }

        public static void RegisterHandler(string typeName)
        {
            // Last caller wins; the value stays null until some handler registers.
            handlerTypeName = typeName;

            
        }

    }
}
