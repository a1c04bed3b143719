/*
 * Surface kinds a form designer works with, from runtime to page.
 */
namespace TorveNor.ComponentData
{
	public enum FormSurfaceType
	{
		Runtime,
		Form,
		EndForm,
		FormBackground,
		Page
	}
}
