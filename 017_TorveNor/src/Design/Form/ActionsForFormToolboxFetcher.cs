/*
 * Maps an id to a toolbox header entity so favorite actions can be offered for it. Neither fetcher
 * looks anything up, and both ignore the type argument.
 */
using TorveNor.Design.Form;
using TorveNor.ServiceLayer;
using System;

namespace TorveNor.Design.Form
{
    public class ActionsForFormToolboxFetcher : IPlatformEntityFetcher
    {
        #region Implementation of IPlatformEntityFetcher

        public IPlatformEntity GetPlatformEntity(string id, Type type)
        {
            return new ActionsForFormToolboxHeader() { FavoriteReferenceId = id };
        }

        #endregion Implementation of IPlatformEntityFetcher
    }
	public class ActionsForPageToolboxFetcher : IPlatformEntityFetcher
	{
		#region Implementation of IPlatformEntityFetcher

		public IPlatformEntity GetPlatformEntity(string id, Type type)
		{
			// Same as the form fetcher, except that the page header reports PageControl as its
			// reference type.
			return new ActionsForPageToolboxHeader() { FavoriteReferenceId = id };
		}

		#endregion Implementation of IPlatformEntityFetcher
	}

	
}
