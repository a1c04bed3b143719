/*
 * User context source: current user, system, ID and password, or session ID.
 */
using TorveNor.ServiceLayer;

namespace TorveNor.Design.Flow.CoreSteps
{
    public enum UserContextType
    {
        CurrentUser,
        System,
        UserIDAndPassword,
        SessionID
    }
}
