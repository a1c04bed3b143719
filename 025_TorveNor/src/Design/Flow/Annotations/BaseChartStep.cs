/*
 * Base for chart steps that adds a _chartType setting derived from the runtime class name and sets
 * a default step size of 200 by 200. It is never a diagram tile.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ContextData;
using System;
using System.Linq;
using System.Xml.Serialization;

namespace TorveNor.Design.Flow.Annotations
{
    [Writable]
    public abstract class BaseChartStep: BaseAnnotationStepWithDynamicData
    {
        public override TorveNor.ServiceLayer.Services.ContextData.DataPair[] GetAdditionalData()
        {
            // A null result from the base is treated as empty, so _chartType is always present.
            return (base.GetAdditionalData() ?? new DataPair[0]).Concat(new DataPair[]
            {
                 new DataPair("_chartType", GetChartType())
            }).ToArray();
        }

        protected virtual string GetChartType()
        {
            // Uses the concrete subclass name: "VerticalBarChartStep" loses "ChartStep" and
            // becomes "verticalbar", while "ChartLegendStep" only ends in "Step" and becomes
            // "chartlegend".
            var type = this.GetType().Name;
            if (type.EndsWith("ChartStep"))
            {
                type = type.Substring(0, type.Length - "ChartStep".Length);
            }
            else if (type.EndsWith("Step"))
            {
                type = type.Substring(0, type.Length - "Step".Length);
            }
            return type.ToLower();
        }

        [PropertyHidden]
        public override bool IsDiagramTile => false;

        protected virtual int DefaultStepHeight => 200;
        protected virtual int DefaultStepWidth => 200;
    }
}
