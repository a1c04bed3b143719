/*
 * Flow steps that run one System.IO.File call each inside a using scope returned by
 * NwtworkedFileShareHelper.Access for the given connection settings, so that scope is disposed as
 * soon as the copy, delete, read, write or move returns or throws. Every method catches any
 * exception and throws the same exception object again, so callers see the original exception type
 * from either the access call or the file call. NetworkedFileConnectionSettings is the
 * data-contract bundle of server, domain prefix, user name and password that each step passes to
 * the helper.
 */
using System;
using System.Runtime.Serialization;
using TorveNor.Design.Properties.Attributes;

namespace TorveNor.Design.Flow.CoreSteps.StandardSteps
{
    [EmbeddedElement]
    [AutoRegisterMethodsOnClass(true, "Integration", "File/Network", RegisterForAgents = true)]
    public class NetworkedFileSteps
    {
        public void NetworkCopyFile(NetworkedFileConnectionSettings Settings, string FromFullFilePath, string ToFullFilePath)
        {
            try
            {
                // The using block disposes the access scope even when the copy throws; this
                // two-argument Copy does not overwrite, so an existing target file makes it fail
                // with IOException.
                using (NwtworkedFileShareHelper.Access(Settings))
                {
                    System.IO.File.Copy(FromFullFilePath, ToFullFilePath);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void NetworkDeleteFile(NetworkedFileConnectionSettings Settings, string FullFilePath)
        {
            try
            {
                using (NwtworkedFileShareHelper.Access(Settings))
                {
                    // File.Delete does not throw for a missing file, but does throw when a
                    // directory in the path does not exist.
                    System.IO.File.Delete(FullFilePath);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public string[] NetworkReadAllLines(NetworkedFileConnectionSettings Settings, string FullFilePath)
        {
            try
            {
                using (NwtworkedFileShareHelper.Access(Settings))
                {
                    // The return sits inside the using block, so the whole file is read into
                    // memory before the access scope is disposed; the other read steps follow the
                    // same pattern.
                    return System.IO.File.ReadAllLines(FullFilePath);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public byte[] NetworkReadAllBytes(NetworkedFileConnectionSettings Settings, string FullFilePath)
        {
            try
            {
                using (NwtworkedFileShareHelper.Access(Settings))
                {
                    return System.IO.File.ReadAllBytes(FullFilePath);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public string NetworkReadAllText(NetworkedFileConnectionSettings Settings, string FullFilePath)
        {
            try
            {
                using (NwtworkedFileShareHelper.Access(Settings))
                {
                    return System.IO.File.ReadAllText(FullFilePath);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        public void NetworkWriteAllBytes(NetworkedFileConnectionSettings Settings, string FullFilePath, byte[] data)
        {
            try
            {
                using (NwtworkedFileShareHelper.Access(Settings))
                {
                    // WriteAllBytes creates the file or replaces an existing one entirely.
                    System.IO.File.WriteAllBytes(FullFilePath, data);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void NetworkWriteAllLines(NetworkedFileConnectionSettings Settings, string FullFilePath, string[] data)
        {
            try
            {
                using (NwtworkedFileShareHelper.Access(Settings))
                {
                    // Each array entry becomes one line ending in a newline, written as UTF-8
                    // without a byte order mark; an existing file is overwritten.
                    System.IO.File.WriteAllLines(FullFilePath, data);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void NetworkWriteAllText(NetworkedFileConnectionSettings Settings, string FullFilePath, String data)
        {
            try
            {
                using (NwtworkedFileShareHelper.Access(Settings))
                {
                    System.IO.File.WriteAllText(FullFilePath, data);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void NetworkMove(NetworkedFileConnectionSettings Settings, string FromFullFilePath, string ToFullFilePath)
        {
            try
            {
                using (NwtworkedFileShareHelper.Access(Settings))
                {
                    // This two-argument Move fails with IOException when the target already
                    // exists, and throws when the source is missing.
                    System.IO.File.Move(FromFullFilePath, ToFullFilePath);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }
    }

    /// <summary>
    /// All four properties are data members, so each one, Password included, is part of the
    /// serialized settings; nothing here checks them for null or empty.
    /// </summary>
    [DataContract]
    public class NetworkedFileConnectionSettings
    {
        [DataMember]
        public string ServerIPOrDNS { get; set; }

        [DataMember]
        public string DomainPrefixForUserName { get; set; }

        [DataMember]
        public string UserName { get; set; }

        [DataMember]
        [PasswordText]
        public string Password { get; set; }
    }
}
