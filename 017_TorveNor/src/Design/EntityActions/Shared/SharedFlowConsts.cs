/*
 * Holds two shared string keys: a registration data id input and a registration object.
 */
namespace TorveNor.Design.EntityActions.Shared
{
    public class SharedFlowConsts
    {
        public static string SHARED_REGISTRATION_INPUT_ID = "SharedRegistrationDataId";
        public static string REGISTRATION_OBJECT = "RegistrationObject";
    }
}
