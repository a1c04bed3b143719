/*
 * Names the Top and Left scroll positions.
 */
namespace JaltaTec.UnitTests.Web.Extenders
{
    public enum Scrollposition { Top, Left }
}
