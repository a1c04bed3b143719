/*
 * A form component grid that returns a context provider for adding or editing one row of a form
 * session.
 */
using System;
using NorbeTix.UI.Forms;
using TorveNor.Design.Properties;
namespace TorveNor.Design.Form.ComponentData
{
	public interface IDataGrid : IFormComponent
	{
		IContextProvider GetAddEditRowContext(String formSessionInfoId, String rowId);
	}
}
