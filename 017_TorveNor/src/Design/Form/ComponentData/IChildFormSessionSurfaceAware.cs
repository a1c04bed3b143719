using NorbeTix.UI.Forms;
using TorveNor.ComponentData;
using TorveNor.Design.Form.ComponentData.CompositeControls;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Design.Form.RuleHandlers;
using System.Linq.Expressions;
using Welnotec.Components;
namespace TorveNor.Design.Form.ComponentData
{
	/// <summary>
	///	Enables a class to know about his and it's Children's (in some cases) current Form Session surface
	/// </summary>
	public interface IChildFormSessionSurfaceAware
	{
		/// <summary>
		/// Together with SurfaceId, this lets a child find its parent control within the right form
		/// session surface.
		/// </summary>
		string ParentComponentId { get; set; } 
		/// <summary>
		/// The Id of the IFormSessionSurface this component runs in.
		/// </summary>
		string SurfaceId { get; set; }
	}
} 
