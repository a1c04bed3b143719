/*
 * Favorite scopes with display labels; None is labelled Unfavorite and comes last, so ForAllUsers
 * is the 0 default.
 */
using System.ComponentModel;

namespace TorveNor.ServiceLayer.Services.Folder
{
    public enum FavoriteType
    {
        [Description("For All Users")]
        ForAllUsers,
        [Description( "For Me" )]
        ForMe,
        [Description("For This Session Only")]
        ForThisSessionOnly,
        [Description( "Unfavorite" )]
        None
    }
}
