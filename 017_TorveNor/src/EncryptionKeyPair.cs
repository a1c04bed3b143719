/*
 * Holds a public and a private key as byte arrays. It is marked Serializable for binary
 * serialization, and the arrays are kept by reference, exactly as assigned.
 */
using System;

namespace TorveNor
{
    [Serializable]
    public class EncryptionKeyPair
    {
        private byte[] publicKey;
        private byte[] _privateKey;

        public byte[] PublicKey
        {
            get => publicKey;
            set => publicKey = value;
        }

        public byte[] PrivateKey
        {
            get => _privateKey;
            set => _privateKey = value;
        }
    }
}
