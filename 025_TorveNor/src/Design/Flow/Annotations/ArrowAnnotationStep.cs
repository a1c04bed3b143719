  /*
   * Marks a diagram step as an arrow by extending the base step's additional data with two flags,
   * one of which lets its size go negative.
   */
  using System;
  using System.Linq;
  using TorveNor.Design.ConfigurationStorage.Attributes;
  using TorveNor.Design.Flow.Mapping;
  using TorveNor.Design.Properties.Attributes;
  using TorveNor.ServiceLayer;
  using TorveNor.ServiceLayer.Services.ContextData;
  using TorveNor.Utilities;
  using wf = TorveNor.Design.Flow;
  using wfm = TorveNor.Design.Flow.Mapping;
  
  namespace TorveNor.Design.Flow.Annotations
  {
      [Writable]
      public class ArrowAnnotationStep : BaseAnnotationStep, wf.IStepWithAdditionalData, wf.IStep, wfm.IDataProducer, wf.IFlowEntity
      {
          public override DataPair[] GetAdditionalData()
          {
              // A null base result is treated as empty. The base entries such as HasActions stay
              // first, and the two flags are appended after them.
              return (base.GetAdditionalData() ?? Array.Empty<DataPair>()).ToList().Also(list =>
              {
                  list.Add(new DataPair("__isArrowStep", true));
                  list.Add(new DataPair("__allowNegativeSize", true));
              }).ToArray();
          }
      }
      
  }
