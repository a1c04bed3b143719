/*
 * Converts one step into a FlowStep using the shared conversion data, names the source type it
 * converts from, and maps a path string.
 */
using TorveNor.Design.Flow;

namespace TorveNor.ProjectConversion
{
   public interface IStepConverter
    {
        FlowStep ConvertStep(ConversionData allConversionData, ConvertedStep stepToConvert);
        string GetTypeICanConvertFrom();
        string ConvertPath(string originalPath);
    }
}
