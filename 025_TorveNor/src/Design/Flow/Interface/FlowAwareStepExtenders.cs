  using System.Collections.Generic;
  using TorveNor.Design.Flow.Mapping;
  using TorveNor.Utilities.Data;
  
  namespace TorveNor.Design.Flow.Interface
  {
      internal static class FlowAwareStepExtenders
      {
          /// <summary>
          /// Searches for the data being passed to this activity. 
          /// Dataname is case sensitive.
          /// </summary>
          /// <returns>Returns the matching data description, or null if the step has no flow step</returns>
          internal static DataDescription FindFlowData(this IFlowAwareStep step, string dataPath)
          {
              // A null step, or one not yet placed on a flow step, yields null instead of
              // throwing.
              if (step == null || step.FlowStep == null)
                  return null;
  
              // Only read-type descriptions are gathered, matching the Read type used in the
              // lookup below.
              List<DataDescription> datadescriptions = new List<DataDescription>(FlowUtilities.GetDataDescriptionsForStep(step.FlowStep, DataDescriptionType.Read, true));
  
              DataDescription description = DataUtilities.GetDataDescription(datadescriptions.ToArray(), dataPath, DataDescriptionType.Read);
  
              return description;
          }
      }
  }
