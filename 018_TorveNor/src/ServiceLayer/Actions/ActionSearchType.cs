/*
 * Search modes for actions: Contains or Matches.
 */
namespace TorveNor.ServiceLayer.Actions
{
    public enum ActionSearchType
    {
        Contains,
        Matches
    }
}
