using System;

namespace TorveNor.Utilities.Data
{
    /// <summary>
    /// This interface is used to create objects that can convert from one datatype to another.
    /// </summary>
    public interface IDataConverter
    {
        /// <summary>
        /// Human-readable name of the converter being used. This is displayed when a converter is autoapplied.
        /// </summary>
        string Name { get; }
        /// <summary>
        /// The outermost Class datatype that this converter accepts. (In the case of T[], it would be the type of T).
        /// </summary>
        Type FromType { get; }
        /// <summary>
        /// The outermost class datatype that this converter returns. (In the case of T[], it would be the type of T).
        /// </summary>
        Type ToType { get; }
        /// <summary>
        /// The method that performs the actual conversion.
        /// </summary>
        /// <param name="value">The object being converted</param>
        /// <returns></returns>
        object Convert(object value);
        /// <summary>
        /// optionation property, if true converter will show only matching type for ouput
        /// </summary>
        bool OnlyShowForMatchedOutputType { get; }
    }
}
