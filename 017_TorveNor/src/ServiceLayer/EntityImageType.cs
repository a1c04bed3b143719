/*
 * Image variants for an entity: icon, thumbnail, or full image.
 */
namespace TorveNor.ServiceLayer
{
    public enum EntityImageType
	{
		Icon,
		Thumbnail,
		FullImage
	}
}
