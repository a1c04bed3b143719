/*
 * Internal interface for reading, testing and writing a DynamicDataRow value addressed by column
 * index.
 */
using System;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Flow.CoreSteps.StandardSteps;

internal interface IDataRowHelper
{
	object GetValue(DynamicDataRow row, Int32 col);
	bool HasValue(DynamicDataRow row, Int32 col);

	void SetValue(DynamicDataRow row, Int32 col, Object value);

}
