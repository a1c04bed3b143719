/*
 * Holds the user's choice of database connection and hands connection data off to one of two
 * sub-contexts, picked by the ConBehavior string. Setting ConBehavior replaces the sub-context and
 * its provider inside the shared parent BlenderContextProvider, removing the previous provider
 * first, and then raises PropertyChanged. Until ConBehavior has been set, for example by
 * InitDefaultSettings, GetDatabaseData and ConnectionName return null and TestConnection returns a
 * message.
 */
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.DatabaseIntegration.DefinitionServices;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.DatabaseIntegration.ConnectionContext
{
    [ValidationRules]
    [DataContract]
    [CategoryClassification(0, new string[] { "Connection" })]
    public class DatabaseConnectionInfo : IDatabaseDataContext, INotifyPropertyChanged
    {
        public DatabaseConnectionInfo(BlenderContextProvider provider)
        {
            this.Provider = provider;
        }

        public void InitDefaultSettings()
        {
            // Assigns through the property rather than the field, so that CreateContext runs and a
            // sub-context gets built.
            this.ConBehavior = "Select an existing connection";
        }

        protected BlenderContextProvider Provider { get; set; }

        string conBehavior;

        [PropertyClassification(new string[]{"Connection"}, "Connection", 0)]
        [SelectStringEditor(new string[]{ "Select an existing connection", "Create a new connection" } ,SelectStringEditorType.RadioList, true)]
        [PropertyHiddenByValue("CanCreateConnection", true, false)]
        public string ConBehavior
        {
            get { return conBehavior; }
            set
            {
                // Setting the same value again returns early, so the current sub-context is kept
                // and no event is raised.
                if (conBehavior == value)
                    return;

                conBehavior = value;

                CreateContext();

                OnPropertyChanged("ConBehavior");
            }
        }

        [PropertyHidden]
        public bool CanCreateConnection => DatabaseIntegrationService.CanUserCreateConnection(UserContextHolder.GetCurrent());

        // Remembers the provider that was added to Provider, so the next CreateContext call can
        // remove it before adding a new one.
        IContextProvider subContextProvider;
        IDatabaseDataContext subDataContext;

        void CreateContext()
        {
            if (this.ConBehavior == null)
                return;

            if (subContextProvider != null)
                this.Provider.RemoveProvider(this.subContextProvider);

            // Only this exact string selects an existing connection; any other non-null value,
            // such as "Create a new connection", takes the create branch.
            if (this.ConBehavior == "Select an existing connection")
            {
                subDataContext = new ExistingConnectionContext();
                subContextProvider = new ReflectionContextProvider(subDataContext);
            }
            else
            {
                // This branch gives CreateConnectionContext its own nested blender, which also
                // receives the reflection provider, and the parent holds that blender.
                var blender = new BlenderContextProvider();
                subDataContext = new CreateConnectionContext(blender);
                blender.AddProvider(new ReflectionContextProvider(subDataContext));
                subContextProvider = blender;
            }
           
            this.Provider.AddProvider(subContextProvider);
        }

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public DatabaseData GetDatabaseData()
        {
            if (subDataContext == null)
                return null;

            return subDataContext.GetDatabaseData();
        }

        [PropertyHidden]
        [DataMember]
        public string ConnectionString
        {
            // Computed on each read from the current sub-context; the empty setter discards any
            // assigned value.
            get { return GetDatabaseData()?.ConnectionString; }
            internal set{}
        }

        public string ConnectionName
        {
            get { return subDataContext?.ConnectionName; }
        }

        public string TestConnection()
        {
            if (subDataContext == null)
                return "Connection Context is null";

            return subDataContext.TestConnection();
        }
    }
}
