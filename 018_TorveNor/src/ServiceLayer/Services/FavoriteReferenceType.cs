/*
 * Lists the kinds of item a favorite can refer to; None is the zero default.
 */
namespace TorveNor.ServiceLayer.Services
{
    public enum FavoriteReferenceType
    {
        None,
        Subelement,
        Element
    }
}
