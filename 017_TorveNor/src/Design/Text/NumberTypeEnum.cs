/*
 * Whether a number is real or integral.
 */
namespace TorveNor.Design.Text
{
    public enum NumberTypeEnum
    {
        Real,
        Integral
    }
}
