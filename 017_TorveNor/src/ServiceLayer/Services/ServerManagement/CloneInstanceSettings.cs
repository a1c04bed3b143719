/*
 * Holds the editable name, database name and base URL for cloning an existing instance, and
 * reports each change through PropertyChanged. The constructor reads the source instance's data
 * from its folder and seeds the name fields with prefixed copies of the source values.
 * GetValidationIssues then checks all three fields, including lookups for existing instances with
 * the same name or database name, and reports every problem as fatal.
 */
using static TorveNor.Data.ORMapper.DynamicORM;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace TorveNor.ServiceLayer.Services.ServerManagement
{
    public class CloneInstanceSettings : IValidationSource, INotifyPropertyChanged
    {
        string instanceName;
        string databaseName;
        string instanceBaseUrl;

        /// <summary>
        /// The source instance's data is read once in the constructor and kept for the life of the
        /// object.
        /// </summary>
        readonly InstanceData cloneInstanceData;
        public CloneInstanceSettings(Folder.Folder instanceFolder)
        {
            cloneInstanceData = InstanceData.GetFromFolder(instanceFolder);

            // Defaults come from the source, so an instance named Sales with database SalesDb
            // gives copy_Sales and copy_SalesDb. The base URL gets no default, so it fails
            // validation until it is set.
            InstanceName = "copy_"+cloneInstanceData.InstanceName; 
            DatabaseName = "copy_"+cloneInstanceData.DatabaseName;
        
        }
        
        [PropertyClassification(new[] { "Information" }, "New Instance name", 0)]
        public string InstanceName
        {
            get { return instanceName; }
            set
            {
                instanceName = value;
                OnPropertyChanged();
            }
        }

        [PropertyClassification(new[] { "Information" }, "New Database Name", 1)]
        public string DatabaseName
        {
            get { return databaseName; }
            set
            {
                databaseName = value;
                OnPropertyChanged();
            }
        }

        [PropertyClassification(new[] { "Information" }, "New Instance Base Url", 1)]
        public string InstanceBaseUrl
        {
            get { return instanceBaseUrl; }
            set
            {
                instanceBaseUrl = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Builds a fresh issue list on every call. An empty array means all three fields passed,
        /// and every issue returned is Fatal.
        /// </summary>
        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();

            //instance name validation
            if (string.IsNullOrEmpty(InstanceName))
            {
                issues.Add(new ValidationIssue(this, "Instance name is required field", "Instance name is not specified", BreakLevel.Fatal, "InstanceName"));
            }
            else
            {
                string validationError;
                validationError = StringUtils.ValidateDataTypeName(InstanceName);
                if (!String.IsNullOrEmpty(validationError))
                {
                    issues.Add(new ValidationIssue(this, validationError, "Instance name is invalid", BreakLevel.Fatal,  "InstanceName"));
                }

                // The uniqueness lookup runs even when the format check above has already failed,
                // so one name can yield two issues.
                if (InstanceService.Instance.GetInstanceByName(UserContextHolder.GetCurrent(), InstanceName) != null)
                {
                    issues.Add(new ValidationIssue(this, "The instance with the same name exists already", null, BreakLevel.Fatal, "InstanceName"));
                }
            }

            //database name validation
            if (string.IsNullOrEmpty(DatabaseName))
            {
                issues.Add(new ValidationIssue(this, "Database name is required field", "Database name is not specified", BreakLevel.Fatal, "DatabaseName"));
            }
            else
            {
                string validationError;
                validationError = DatabaseDriver.ValidateIdentifier(DatabaseName);
                if (!String.IsNullOrEmpty(validationError))
                {
                    issues.Add(new ValidationIssue(this, validationError, "Database name is not valid", BreakLevel.Fatal, "DatabaseName"));
                }

                // A database name is rejected both when an instance already uses it and when it
                // equals one fixed literal name.
                if (InstanceService.GetInstanceByDatabaseName(UserContextHolder.GetCurrent(), DatabaseName) != null || DatabaseName == "Decisions")
                {
                    issues.Add(new ValidationIssue(this,  "The instance with the same database name exists already", null, BreakLevel.Fatal, "DatabaseName"));
                }
            }



            // Only presence is checked for the base URL; its format is not validated.
            if (string.IsNullOrEmpty(InstanceBaseUrl))
            {
                issues.Add(new ValidationIssue(this, "Instance Base URL is required field", "Instance Base URL is not specified", BreakLevel.Fatal, "InstanceBaseUrl"));
            }
            
            return issues.ToArray();
        }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the calling setter's property name, so each setter can call
        /// this without arguments.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        }
}
