/*
 * Reads a secret's value from Azure Key Vault and exposes blocking and async versions as workflow
 * steps. Each call builds a SecretClient for the vault named by the caller, authenticating with
 * DefaultAzureCredential, so credentials come from the hosting environment rather than from
 * parameters.
 */
using Azure;
using Azure.Identity;
using Azure.Security.KeyVault.Secrets;
using TorveNor.Design.Flow;
using System;
using System.Threading.Tasks;

namespace Decisions.AzureServices
{
    [AutoRegisterMethodsOnClass(true, "Integration", "Azure Key Vault")]
    public class AzureKeyVaultAccessor
    {
        public string GetSecretValue(string keyVaultName, string secretName)
        {
            // Blocks on the async version through Result, so failures arrive wrapped in an
            // AggregateException.
            return GetSecretValueAsync(keyVaultName, secretName).Result;
        }

        public async Task<string> GetSecretValueAsync(string keyVaultName, string secretName)
        {
            SecretClient client = GetKeyVaultClient(keyVaultName);
            KeyVaultSecret resultSecret = await client.GetSecretAsync(secretName);
            return resultSecret.Value;
        }

        private static SecretClient GetKeyVaultClient(string keyVaultName)
        {
            Uri keyVaultAddress = new Uri($"https://{keyVaultName}.vault.azure.net");

            SecretClient secretClient = new SecretClient(keyVaultAddress, new DefaultAzureCredential());
            return secretClient;
        }
    }
}
