/*
 * Base for chart steps: it gives a default 200×200 shape, reports that it is never a diagram tile,
 * and appends a "_chartType" entry, derived from the concrete class name, to the additional data.
 */
using System.Linq;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Design.Flow.Annotations {
    [Writable]
    public abstract class BaseChartStep : BaseAnnotationStepWithDynamicData, IStepWithDefaultShapeSettings {
        /// <summary>
        /// Creates new settings on every read, sized by the overridable DefaultStepHeight and
        /// DefaultStepWidth.
        /// </summary>
        public FlowStepShapeSettings DefaultShapeSettings =>
            new FlowStepShapeSettings(this.FlowStep) {
                Height = DefaultStepHeight,
                Width = DefaultStepWidth
            };

        public override TorveNor.ServiceLayer.Services.ContextData.DataPair[] GetAdditionalData() {
            // A null result from the base is treated as empty, and the chart type is always
            // appended last.
            return
                (base.GetAdditionalData() ?? new TorveNor.ServiceLayer.Services.ContextData.DataPair[0])
                .Concat(
                    new[] {
                        new TorveNor.ServiceLayer.Services.ContextData.DataPair("_chartType", GetChartType())
                    }
                ).ToArray();
        }

        /// <summary>
        /// Strips a "ChartStep" suffix, or failing that a "Step" suffix, and lowercases the rest.
        /// For example, "PieChartStep" gives "pie" and "BarStep" gives "bar". A name with neither
        /// suffix is only lowercased.
        /// </summary>
        protected virtual string GetChartType() {
            string s = GetType().Name;
            if (s.EndsWith("ChartStep"))
                s = s.Substring(0, s.Length - "ChartStep".Length);
            else if (s.EndsWith("Step"))
                s = s.Substring(0, s.Length - "Step".Length);

            return s.ToLower();
        }

        [TorveNor.Design.Properties.PropertyHidden]
        public override bool IsDiagramTile {
            get {
                return false;
            }
        }

        /// <summary>
        /// Subclasses can override this and the width to change the default size, which is used
        /// only by DefaultShapeSettings.
        /// </summary>
        protected virtual int DefaultStepHeight {
            get {
                return 200;
            }
        }
        protected virtual int DefaultStepWidth {
            get {
                return 200;
            }
        }


    }
}
