/*
 * Declares DateSteps as an internal class with no fields or methods, so it holds no state and adds
 * no behavior, and only code in its own assembly can refer to it.
 */
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer;
using TorveNor.Design.Properties;
using TorveNor.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Flow.CoreSteps
{
    internal class DateSteps
    {
    }
}
