/*
 * Converts bytes to kilobytes or megabytes by integer division by 1024, dropping remainders: 1536
 * bytes gives 1.
 */
using System;

namespace TorveNor.Utilities.Data {
    public static class BytesConverter {
        public static Int64 BytesToKilobytes(Int64 bytes) {
            return bytes / 1024;
        }

        public static Int64 BytesToMegabytes(Int64 bytes) {
            return BytesToKilobytes(bytes) / 1024;
        }
    }
}
