/*
 * Kinds of member an aspect can target, numbered zero through three.
 */
namespace TorveNor.AOP
{
    public enum MethodType
    {
        Constructor = 0,
        PropertyGet = 1,
        PropertySet = 2,
        Method = 3,
    }
}
