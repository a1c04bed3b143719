using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;

namespace TorveNor{
    /// <summary>
    /// Serialized whole with BinaryFormatter into Keys.dat beside the application; only the key
    /// dictionary is persisted, the statics are marked NonSerialized.
    /// </summary>
    [Serializable]
    public class EncryptionKeys{
        public const string ENCRYPTION_KEYS_FILE_NAME = "Keys.dat";

        /// <summary>
        /// Loaded on first access to Instance, so the key file is read at most once per AppDomain.
        /// </summary>
        [NonSerialized] private static Lazy<EncryptionKeys> _instance = new Lazy<EncryptionKeys>(() => Load());

        private Dictionary<string, Dictionary<SymetricalCryptographyTypes, Dictionary<int, byte[]>>>
            _symetricalKeyDictionary;

        [NonSerialized] private static Lazy<string> _keyFilePath =
            new Lazy<string>(() => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ENCRYPTION_KEYS_FILE_NAME));

        private EncryptionKeys(){
            // Category lookup ignores case, so "Billing" and "billing" share the same keys;
            // deserialized instances keep the comparer the dictionary was saved with.
            _symetricalKeyDictionary =
                new Dictionary<string, Dictionary<SymetricalCryptographyTypes, Dictionary<int, byte[]>>>(StringComparer
                    .OrdinalIgnoreCase);
        }

        private object _symetricalKeyDictionaryLock = new object();

        private EncryptionKeyPair _agentKeyPair;

        public static EncryptionKeys Instance => _instance.Value;

        public static string KeyFilePath => _keyFilePath.Value;

        /// <summary>
        /// A missing file, or content that does not deserialize to EncryptionKeys, yields an empty
        /// store; a corrupt file makes Deserialize throw instead.
        /// </summary>
        private static EncryptionKeys Load(){
            if (File.Exists(KeyFilePath))
                using (var fs = File.OpenRead(KeyFilePath)){
                    var bf = new BinaryFormatter();
                    var output = bf.Deserialize(fs) as EncryptionKeys;
                    if (output != null) return output;
                }

            return new EncryptionKeys();
        }

        /// <summary>
        /// Overwrites the whole file each time; File.Create truncates before writing, so a failure
        /// mid-write can leave a partial file.
        /// </summary>
        public void Save(){
            using (var fs = File.Create(KeyFilePath)){
                var bf = new BinaryFormatter();
                bf.Serialize(fs, this);
            }
        }

        /// <summary>
        /// Returns the stored key for category, algorithm and size, generating and persisting a new
        /// one when absent. Callers get the same array instance each time, so changing it alters
        /// the cached key.
        /// </summary>
        public byte[] GetKey(string category, SymetricalCryptographyTypes type, int keySize){
            lock (_symetricalKeyDictionaryLock){
                // Set whenever any level of the dictionary is created, so even a new empty
                // category or type is written to disk.
                bool toSave = false;
                Dictionary<SymetricalCryptographyTypes, Dictionary<int, byte[]>> keyDictionary;
                if (!_symetricalKeyDictionary.TryGetValue(category, out keyDictionary)){
                    keyDictionary = new Dictionary<SymetricalCryptographyTypes, Dictionary<int, byte[]>>();
                    _symetricalKeyDictionary.Add(category, keyDictionary);
                    toSave = true;
                }

                Dictionary<int, byte[]> typeKeyDictionary;
                if (!keyDictionary.TryGetValue(type, out typeKeyDictionary)){
                    typeKeyDictionary = new Dictionary<int, byte[]>();
                    keyDictionary.Add(type, typeKeyDictionary);
                    toSave = true;
                }

                byte[] keySizeKey;
                if (!typeKeyDictionary.TryGetValue(keySize, out keySizeKey)){
                    var algorithm = EncryptionHelper.CreateSymmetricAlgorithm(type);
                    // An unsupported size for the algorithm makes the setter throw; the category
                    // and type entries added above remain in memory unsaved.
                    algorithm.KeySize = keySize;
                    algorithm.GenerateKey();
                    keySizeKey = algorithm.Key;
                    typeKeyDictionary.Add(keySize, keySizeKey);
                    toSave = true;
                }

                // Saved inside the lock so concurrent callers cannot write the file at the same
                // time.
                if (toSave)
                    Save();

                return keySizeKey;
            }
        }

        /// <summary>
        /// Makes the RSA key pair of the communication with agents, and saves it, when the store
        /// holds none yet.
        /// </summary>
        public void EnsureAgentRSABasedKeys(){
            lock (_symetricalKeyDictionaryLock){
                if (_agentKeyPair != null)
                    return;
                _agentKeyPair = new EncryptionHelper { Encoding = System.Text.Encoding.UTF8 }.GenerateRSAKey();
                Save();
            }
        }

        /// <summary>
        /// The ORM keys (ORM, ORM-OLD, ORM-NEW and those of a rotation) are AES keys of 256 bits.
        /// </summary>
        public const SymetricalCryptographyTypes ORM_KEY_TYPE = SymetricalCryptographyTypes.Aes;
        public const int ORM_KEY_SIZE = 256;

        /// <summary>
        /// The key of the given name with the algorithm and size the ORM keys use; made and saved
        /// when absent.
        /// </summary>
        public byte[] GetKeyRespectingSettings(string keyName){
            return GetKey(keyName, ORM_KEY_TYPE, ORM_KEY_SIZE);
        }

        public byte[] GetORMKey(){
            return GetKeyRespectingSettings("ORM");
        }

        public byte[] GetORMOldKey(){
            return GetKeyRespectingSettings("ORM-OLD");
        }

        /// <summary>
        /// Stores the keys held under fromName also under toName, replacing what toName held; the
        /// keys under fromName stay. Nothing changes when fromName holds no keys.
        /// </summary>
        public void ReplaceKeyByName(string fromName, string toName){
            lock (_symetricalKeyDictionaryLock){
                Dictionary<SymetricalCryptographyTypes, Dictionary<int, byte[]>> keyDictionary;
                if (!_symetricalKeyDictionary.TryGetValue(fromName, out keyDictionary))
                    return;

                var copy = new Dictionary<SymetricalCryptographyTypes, Dictionary<int, byte[]>>();
                foreach (var typeKeys in keyDictionary)
                    copy.Add(typeKeys.Key, new Dictionary<int, byte[]>(typeKeys.Value));
                _symetricalKeyDictionary[toName] = copy;
                Save();
            }
        }

        /// <summary>
        /// Sets the ORM-type key of the given name to the given bytes and saves the store.
        /// </summary>
        public void ReplaceKeyData(string keyName, byte[] key){
            lock (_symetricalKeyDictionaryLock){
                Dictionary<SymetricalCryptographyTypes, Dictionary<int, byte[]>> keyDictionary;
                if (!_symetricalKeyDictionary.TryGetValue(keyName, out keyDictionary)){
                    keyDictionary = new Dictionary<SymetricalCryptographyTypes, Dictionary<int, byte[]>>();
                    _symetricalKeyDictionary.Add(keyName, keyDictionary);
                }

                Dictionary<int, byte[]> typeKeyDictionary;
                if (!keyDictionary.TryGetValue(ORM_KEY_TYPE, out typeKeyDictionary)){
                    typeKeyDictionary = new Dictionary<int, byte[]>();
                    keyDictionary.Add(ORM_KEY_TYPE, typeKeyDictionary);
                }

                typeKeyDictionary[ORM_KEY_SIZE] = key;
                Save();
            }
        }

        /// <summary>
        /// One report row per stored key: its name, algorithm and size, and a check value (the
        /// start of the key's SHA-256 hash) to compare keys between servers without showing them.
        /// </summary>
        public object[] GetKeysForReportDataSource(){
            lock (_symetricalKeyDictionaryLock){
                var rows = new List<object>();
                foreach (var category in _symetricalKeyDictionary)
                    foreach (var typeKeys in category.Value)
                        foreach (var sizeKey in typeKeys.Value)
                            rows.Add(new TorveNor.Data.ORMapper.Encryption.ReportKeyData(category.Key, typeKeys.Key.ToString(), sizeKey.Key, GetKeyCheck(sizeKey.Value)));
                return rows.ToArray();
            }
        }

        private static string GetKeyCheck(byte[] key){
            using (var sha = SHA256.Create()){
                return EncryptionHelper.ToHexString(sha.ComputeHash(key)).Substring(0, 6);
            }
        }
    }
}
