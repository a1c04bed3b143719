/*
 * Lists the license levels, from none up to enterprise.
 */
namespace TorveNor

{
    public enum LicenseType

    {

        None,

        Express,

        Starter,

        Professional,

        Enterprise

    }

}
