/*
 * File kind filter; AllTypes is zero and so the default value.
 */
namespace TorveNor.Design.Properties.Attributes {
    public enum FileType : int {
        AllTypes = 0,
        ImageType = 1,
        AudioType = 2,
    }
}
