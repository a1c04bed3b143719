/*
 * Where an external form URL comes from: specified, a flow input, or a flow constant.
 */
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Flow.ExternalForm;

public enum UrlSource
{
    Specified,
	FlowInput,
	FlowConstant,
}
