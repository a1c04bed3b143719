/*
 * Defines a label annotation step whose text can come from flow data. When built with a data path,
 * it sets LabelFromData and offers one default input mapping that selects that path into the text
 * data input. Otherwise it offers no default inputs.
 */
using TorveNor.Design.Flow.Annotations;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer;
using TorveNor;

namespace TorveNor.Design.Flow.DiagramTile
{
    [Writable]
    public class BusinessMetricValueDisplay : LabelAnnotationStep, IDefaultInputMappingStep
    {
        /// <summary>
        /// Holds the data path given to the second constructor. It stays null after the
        /// parameterless constructor, which leaves DefaultInputs empty.
        /// </summary>
        private string initialDataValue;

        public BusinessMetricValueDisplay() : base()
        {
        }

        public BusinessMetricValueDisplay( string initialDataValue ) : this()
        {
            this.initialDataValue = initialDataValue;
            this.LabelFromData = true;
        }

        public IInputMapping[] DefaultInputs
        {
            get
            {
                if ( initialDataValue != null )
                {
                    return new IInputMapping[]
                    {
                        new SelectValueInputMapping()
                        {
                            InputDataName = TEXT_DATA_NAME,
                            DataPath = initialDataValue
                        }
                    };
                }
                return new IInputMapping[0];
            }
        }
    }
}
