/*
 * Abstract base for sample set providers: subclasses supply the category, name, sample lists,
 * sample data and data descriptions, while the base holds a settings array and an ID, both marked
 * WritableValue.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ProjectConversion;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Flow.Service.Debugging.Samples
{
    [Writable]
    public abstract class BaseSampleSetDataProvider : ISampleSetDataProvider
    {
        [WritableValue]
        private DataPair[] settings;

        public abstract SampleCategory Category { get; }
        public abstract string Name { get; }

        [WritableValue]
        public string ID
        {
            get;
            // Only subclasses can assign the ID.
            protected set;
        }

        public abstract DataPair[] GetSampleDataById(string id);

        public DataPair[] GetSettings()
        {
            // Gives an empty array when no settings were saved or null was saved, so callers need
            // no null check.
            return this.settings ?? new DataPair[0];
        }

        public abstract ISample[] GetSampleList(DataDefinition[] defs, int? limitCount, int pageIndex);

        public void SaveSettings(DataPair[] settings)
        {
            // Keeps the caller's array reference itself, not a copy.
            this.settings = settings;
        }

        public abstract DataDescription[] GetDataDescriptions();
        public abstract void SetDataDescriptions(DataDescription[] data);
        
    }
}
