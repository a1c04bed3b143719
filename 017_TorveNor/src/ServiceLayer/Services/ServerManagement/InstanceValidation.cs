/*
 * Validation rules applied before an instance is created or renamed. The Validate extension runs
 * its checks in a fixed order and stops at the first failure: multi-tenant mode, instance name,
 * database name, database server reachability, and optionally whether the database already exists.
 * Each check reports a valid flag plus a message, and the message is empty on success.
 */
using System;
using System.Data.SqlClient;
using static TorveNor.Data.ORMapper.DynamicORM;

namespace TorveNor.ServiceLayer.Services.ServerManagement
{
    public static class InstanceValidation
    {
        /// <summary>
        /// Validates a potential instance before we create it.
        /// </summary>
        public static bool Validate(string instanceName, string dbName, string dbServerName, out string errorMessage, bool checkDatabaseExists = false)
        {
            var info = new CreateInstanceInfo(instanceName, dbName);
            info.DatabaseServerName = dbServerName;

            var (valid, message) = Validate(info, checkDatabaseExists);
            errorMessage = message;
            return valid;
        }

        /// <summary>
        /// The name must be non-empty, pass the driver's identifier check, and differ from the
        /// control instance's own database name. That last comparison uses == and is therefore
        /// case-sensitive.
        /// </summary>
        public static (bool valid, string message) ValidateDatabaseName(string DatabaseName)
        {
            if (string.IsNullOrEmpty(DatabaseName))
            {
                return (false, "Database name is not specified");
            }

            string errorStr = DatabaseDriver.ValidateIdentifier(DatabaseName);
            if (!string.IsNullOrEmpty(errorStr))
            {
                return (false, "Database name is not valid - " + errorStr);
            }

            if (DatabaseName == Settings.GetSettings().GetCurrentDatabaseName())
            {
                return (false, "Can not use the Control instance database name");
            }

            return (true, string.Empty);
        }

        /// <summary>
        /// Validation stops at the first failing rule, so the message describes only that rule.
        /// Later, more expensive checks such as the connection test are skipped.
        /// </summary>
        public static (bool valid, string message) Validate(this CreateInstanceInfo info, bool checkDatabaseExists = false) 
        {
            string errorMessage = string.Empty;
            if (Settings.GetSettings().IsMultiTenantServer == false)
            {
                errorMessage = "instances can be created in MultiTenant enviroment only";
                return (false, errorMessage);
            }

            if (!ValidateName(info.Name, out errorMessage))
            {
                return (false, errorMessage);
            }

            var (isValidDBName, errorStr) = ValidateDatabaseName(info.DatabaseName);
            if (isValidDBName is false)
            {
                return (false, errorStr);
            }

            // The database name is removed from the connection string, so this tests only the
            // server. A database that does not exist yet does not make it fail.
            var cs = InstanceDatabaseConnectionHelper.RemoveDatabaseName(info.GetDatabaseConnectionString());

            if (!DatabaseDriver.CheckDatabaseConnection(cs))
            {
                errorMessage = "Connection is not established to database server";
                return (false, errorMessage);
            }

            // The existence check runs only on request, and an existing database counts as a
            // failure. Any exception thrown by the check becomes the returned message with valid
            // set to false.
            if (checkDatabaseExists)
            {
                try
                {
                    bool dbexist = DatabaseDriver.CheckDatabaseExists(info.GetDatabaseConnectionString(), info.DatabaseName);
                    if (dbexist)
                    {
                        errorMessage = "the database with name '" + info.DatabaseName + "' exists already";
                        return (false, errorMessage);
                    }
                }
                catch (Exception e)
                {
                    errorMessage = e.Message;
                    return (false, errorMessage);
                }
            }
            
            // Reaching this point leaves errorMessage empty, because ValidateName resets it.
            return (true, errorMessage);
        }

        /// <summary>
        /// Validates an instance name to verify its legal and it not already exists.
        /// </summary>
        /// <param name="instanceName"></param>
        /// <param name="errorMessage">
        /// If there is an error, set an applicable error message to this out parameter.
        /// </param>
        /// <param name="exceptOfInstanceId">
        /// If editing an existing instance, the instance id.
        /// </param>
        /// <returns>true/false</returns>
        public static bool ValidateName(string instanceName, out string errorMessage, string exceptOfInstanceId = null)
        {
            errorMessage = string.Empty;
            bool valid = true;
            if (string.IsNullOrEmpty(instanceName))
            {
                errorMessage = "instance name is not specified";
                valid = false;
            }
            else if (instanceName.Length < 5)
            {
                errorMessage = "instance name must have to be at least 5 characters";
                valid = false;
            }
            else if (instanceName.Length > 32)
            {
                errorMessage = "instance name is longer than 32 characters";
                valid = false;
            }
            else
            {
                string errorStr = StringUtils.ValidateDataTypeName(instanceName);
                if (!string.IsNullOrEmpty(errorStr))
                {
                    errorMessage = "instance name is not valid - " + errorStr;
                    valid = false;
                }
                else if (string.Equals(instanceName, Settings.GetSettings().DefaultInstanceName, StringComparison.OrdinalIgnoreCase))
                {
                    errorMessage = $"'{instanceName}' instance name is not allowed";
                    valid = false;
                }
                else
                {
                    InstanceData instanceData = InstanceData.GetByName(instanceName);
                    if (instanceData != null)
                    {
                        // When editing, the instance's own id is passed in so that keeping its
                        // current name is not a duplicate. A name owned by a different id, or any
                        // match when no id is given, fails.
                        if (string.IsNullOrEmpty(exceptOfInstanceId) || exceptOfInstanceId != instanceData.EntityId)
                        {
                            errorMessage = "the instance with name '" + instanceName + "' exists already";
                            valid = false;
                        }
                    }
                }
            }

            return valid;
        }

    }
}
