/*
 * Registers the list-iteration step under the "Run Flows for List" name; all of its behavior comes
 * from RunTransformFlowForList.
 */
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.ServiceLayer.Services.Image;
using System;
using System.Collections.Generic;

namespace TorveNor.Design.Flow.CoreSteps
{
    [AutoRegisterStep("Run Flows for List", "INPUTS", typeof (Object), true, "Flow Management", "Iteration")]
    public class RunFlowForList : RunTransformFlowForList
    {
    }
}
