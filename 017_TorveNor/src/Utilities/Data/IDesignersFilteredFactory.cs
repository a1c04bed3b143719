using System;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Utilities.Data
{
    /// <summary>
    /// Defines a factory that is meant to specifically create designer "DataDescription" instances based on type metadata.
    /// </summary>
    public interface IDesignersFilteredFactory
    {
        /// <summary>
        /// A factory method that works with the IDataDescriptionFactory to generate DataDescription instances.
        /// </summary>
        /// <param name="descriptionType">Type of description (ignored for this factory)</param>
        /// <param name="forDesigners">true if the descriptions are being generated for designers (ignored for this factory)</param>
        /// <returns></returns>
        DataDescription[] GetDescriptions(DataDescriptionType descriptionType, bool forDesigners);
    }
}
