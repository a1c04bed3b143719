/*
 * Whether extra files are accepted: NotAllow (0) or Allow (1).
 */
using TorveNor.ServiceLayer;

namespace TorveNor.Design.Flow.CoreSteps
{
    public enum ExtraFileAcceptance
    {                
        NotAllow,
        
        Allow
    }
}
