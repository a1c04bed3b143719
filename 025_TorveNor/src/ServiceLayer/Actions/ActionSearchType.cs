/*
 * Action search mode: Contains (0, the default) or Matches (1).
 */
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Actions
{
    public enum ActionSearchType
    {
        Contains,
        Matches
    }
}
