/*
 * Returns the OutputValue of the first data pair named dataKey when that value is a T. It returns
 * default(T) for a null or empty array, no match, or a null or differently typed value.
 */
using TorveNor.ServiceLayer.Services.ContextData;
using System.Linq;

namespace ZalvoVia.Mvc.Host.Utilities
{
	public static class PropertyGridHelper
	{
		public static T GetEditorConfigurationValue<T>(DataPair[] dataPairs, string dataKey)
		{
			object dataValue = null;
			if (dataPairs != null && dataPairs.Length > 0)
			{
				var editorConfig = dataPairs.FirstOrDefault(dp => dp.Name == dataKey);
				if (editorConfig != null)
				{
					dataValue = editorConfig.OutputValue;
				}
			}

			if (dataValue is T)
			{
				return (T)dataValue;
			}

			return default(T);
		}
	}
}
