/*
 * Text encodings a step can choose: Unicode, ASCII, UTF7, UTF8, UTF32.
 */
namespace TorveNor.Design.Flow.CoreSteps.StandardSteps;

public enum StringEncodingType
{
    Unicode,
    ASCII,
    UTF7,
    UTF8,
    UTF32
}
