/*
 * Two enums naming the hash algorithms and the symmetric ciphers to choose between.
 */
namespace TorveNor
{
    public enum HashCryptographyTypes
    {
        MD5,
        SHA1,
        SHA256,
        SHA384,
        SHA512
    }

    public enum SymetricalCryptographyTypes
    {
        DES,
        TripleDES,
        Rijndael,
        RC2,
        Aes
    }
}
