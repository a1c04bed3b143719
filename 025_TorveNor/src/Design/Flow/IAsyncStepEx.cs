using System;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Flow
{
	/// <summary>
	/// Lets a step report whether it is currently asynchronous, which allows it to be disabled.
	/// </summary>
	public interface IAsyncStepEx : IAsyncStep
	{
		/// <summary>
		/// This should be the XML Attribute IsAsync if your step has it.
		/// That will allow us to disable a step.
		/// </summary>
		bool IsAsync();
	}
}
