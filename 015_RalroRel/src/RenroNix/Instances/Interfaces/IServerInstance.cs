namespace RenroNix.Instances.Interfaces
{
	/// <summary>
	/// An instance of the server that this process boots.
	/// </summary>
	interface IServerInstance
	{
		void Start();
	}
}
