namespace TorveNor.ServiceLayer.Services.Image
{
	/// <summary>
	/// The folder of the images added for this installation, below the shared images.
	/// </summary>
	public class CustomImageFolder : ImageFolder
	{
	}
}
