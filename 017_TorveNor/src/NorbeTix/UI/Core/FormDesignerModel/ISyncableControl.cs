using TorveNor.Design.Form;
using TorveNor.Utilities.Data;

namespace NorbeTix.UI.Core.FormDesignerModel
{
    /// <summary>
    /// Sync able controls allow for data to move back and forth between UI and flow. 
    /// Must serialize and deserialize one unit of information, and call validations for 
    /// data entry. This is useful in complex controls to partition the data appropriately.
    /// </summary>
    public interface ISyncableControl : ISilverFormDataProducer
    {
        // like SilverFormDataProducerEx, but allows for fewer choices

        string[] SyncableDataNames { get; }
        /// <summary>
        /// Implementers still owe every ISilverFormDataProducer member, including ProduceData and
        /// the outcome arrays, alongside Sync.
        /// </summary>
        NewFormDataEvent Sync(FormDataDictionary data);

    }
}
