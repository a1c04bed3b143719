/*
 * Defines the data returned by account searches and the account error types. AccountSearchReturn
 * carries a total count together with an array of AccountIdentifier values.
 * AccountIdentifier.ParseDataSet builds those identifiers from the first table of a DataSet,
 * reading its entity_name and account_id columns. All the exceptions derive from AccountException.
 * Each one passes a fixed error code from 2001 to 2006 and a default message to
 * FrameworkException, and some expose context properties that the code throwing them fills in.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Security.Cryptography;

using TorveNor.Data;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Properties;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.Utilities;
using TorveNor.Design.Properties.Attributes;


namespace TorveNor.ServiceLayer.Services.Accounts
{    
    /// <summary>
    /// The count and the identifier array are separate data members, and nothing here ties the
    /// count to the array's length.
    /// </summary>
    [DataContract]
    public class AccountSearchReturn
    {
        [DataMember]
        public long TotalCountAvailable { get; set; }
        [DataMember]
        public AccountIdentifier[] AccountIdentifiers { get; set; }
    }

    [DataContract]
    public class AccountIdentifier
    {
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string Id { get; set; }


        /// <summary>
        /// Creates an Account Identifier array based off a dataset 
        /// (likely from the AccountSearchDataSource)
        /// </summary>
        /// <param name="ds">dataset containing the right column names</param>
        /// <returns></returns>
        public static AccountIdentifier[] ParseDataSet(DataSet ds)
        {
            // Only a null dataset throws. A dataset with no tables, or an empty first table,
            // returns an empty array.
            if(ds == null)
            {
                throw new ArgumentNullException("ds");
            }

            List<AccountIdentifier> aiList = new List<AccountIdentifier>();
            if(ds.Tables != null && ds.Tables.Count > 0)
            {
                // Only the first table is read, and any other tables in the dataset are ignored.
                foreach(DataRow currRow in ds.Tables[0].Rows)
                {
                    // DBNull becomes null. For example, a row with entity_name "Ops" and a null
                    // account_id yields Name "Ops" and Id null. A missing column or a non-string
                    // value makes the row access or the cast throw.
                    string accountName = (currRow.IsNull("entity_name")) ? null : (string)currRow["entity_name"];
                    string accountID = (currRow.IsNull("account_id")) ? null : (string)currRow["account_id"];

                    aiList.Add(new AccountIdentifier() { Id = accountID, Name = accountName });
                }
            }

            return aiList.ToArray();
        }
    }

    #region Accounts Exceptions

    [Serializable]
    public class AccountException : FrameworkException
    {
        /// <summary>
        /// All constructors are protected, so callers throw one of the subclasses below, each of
        /// which fixes its own error code.
        /// </summary>
        protected AccountException() : base() { }
        protected AccountException(int errorCode) : base(errorCode) { }
        protected AccountException(int errorCode, string message) : base(errorCode, message) { }
    }

    [Serializable]
    public class AccountNotFoundException : AccountException
    {
        public AccountNotFoundException() : base(2001, "specified account was not found") { }
        public AccountNotFoundException(string message) : base(2001, message) { }

        /// <summary>
        /// Neither constructor sets AccountID, so the throwing code must assign it, for example
        /// with an object initializer, or it stays null.
        /// </summary>
        public string AccountID { get; set; }
    }

    [Serializable]
    public class AccountEmailNotFoundException : AccountException
    {
        public AccountEmailNotFoundException() : base(2006, "account with specified email address was not found") { }
        public AccountEmailNotFoundException(string message) : base(2006, message) { }

        /// <summary>
        /// Like AccountID above, this stays null unless the thrower sets it.
        /// </summary>
        public string EmailAddress { get; set; }
    }

    [Serializable]
    public class InvalidPasswordException : AccountException
    {
        public InvalidPasswordException() : base(2002, "password is not valid") { }
        public InvalidPasswordException(string message) : base(2002, message) { }
    }

    [Serializable]
    public class AccountEmailAlreadyExistsException : AccountException
    {
        public AccountEmailAlreadyExistsException() : base(2003, "an account with the specified email address already exist") { }
        public AccountEmailAlreadyExistsException(string message) : base(2003, message) { }

        public string EmailAddress { get; set; }
    }

    [Serializable]
    public class AccountModuleRightsAlreadyAssignedException : AccountException
    {
        public AccountModuleRightsAlreadyAssignedException() : base(2004, "the specified module is already assigned to the account") { }
        public AccountModuleRightsAlreadyAssignedException(string message) : base(2004, message) { }
        
        /// <summary>
        /// Both context properties are left for the thrower to fill in, since the constructors only
        /// set the code and the message.
        /// </summary>
        public string ModuleRightsClassName { get; set; }
        public string AccountID { get; set; }
    }

    [Serializable]
    public class AccountModuleRightsNotAssignedException : AccountException
    {
        public AccountModuleRightsNotAssignedException() : base(2005, "the specified module is not assigned to the account") { }
        public AccountModuleRightsNotAssignedException(string message) : base(2005, message) { }
        
        public string ModuleRightsClassName { get; set; }
        public string AccountID { get; set; }
    }
    #endregion
}
