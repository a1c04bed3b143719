/*
 * An edit action that lets a user fill in translations still missing for the entity named by a
 * folder. CreateContextProvider loads the folder and turns each untranslated source string into a
 * key with an empty value. OnContextEditCompleted stores each value the user entered through
 * TranslationService and skips the blank ones. Both methods look the folder up again from the
 * stored folder id rather than keeping the folder object.
 */
using System.Linq;
using System.Collections.Generic;
using System.Runtime.Serialization;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.Translation
{
    [DataContract]
    public sealed class FillMissingTranslationsAction : EditObjectAction
    {
        private string folderId;

        public FillMissingTranslationsAction(string folderId) : base( "Fill Missing Translations", string.Empty, string.Empty, "Fill Missing Translations" )
        {
            this.folderId = folderId;
            this.OkActionName = "STORE TRANSLATIONS";
            this.CancelActionName = null;
        }

        protected override IContextProvider CreateContextProvider( object obj )
        {
            Dictionary<string, string> dict = new Dictionary<string, string>();
            TorveNor.ServiceLayer.Services.Folder.Folder folder = FolderService.Instance.GetByID<TorveNor.ServiceLayer.Services.Folder.Folder>( TorveNor.ServiceLayer.Utilities.UserContextHolder.GetCurrent(), this.folderId, true );

            // Only entries flagged NotTranslated become editable keys; Dictionary.Add throws if
            // two such entries share the same FromString.
            TranslationData[] data = TranslationService.Instance.GetTranslations( UserContextHolder.GetCurrent(), folder.EntityName ).Where( x => x.NotTranslated ).ToArray();
            foreach( TranslationData t in data )
            {
                dict.Add( t.FromString, string.Empty );
            }

            return new DictionaryContextProvider( dict );
        }

        protected override object GetValue( AbstractUserContext userContext )
        {
            return this.folderId;
        }

        protected override void OnContextEditCompleted( IContextProvider sender, ContextProviderEditCompleteEventArgs args )
        {
            DictionaryContextProvider provider = sender as DictionaryContextProvider;
            // The sender must be the DictionaryContextProvider built in CreateContextProvider; any
            // other type throws before anything is stored.
            if( provider == null )
            {
                throw new System.InvalidOperationException( "Invalid context provider type." );
            }
            TorveNor.ServiceLayer.Services.Folder.Folder folder = FolderService.Instance.GetByID<TorveNor.ServiceLayer.Services.Folder.Folder>( TorveNor.ServiceLayer.Utilities.UserContextHolder.GetCurrent(), this.folderId, true );

            foreach( var key in provider.Values.Keys )
            {
                // A key left empty or whitespace is skipped, so that string stays untranslated
                // instead of being stored with a blank translation.
                if(!string.IsNullOrWhiteSpace(provider.Values[key]))
                    TranslationService.Instance.SetTranslation(UserContextHolder.GetCurrent(), folder.EntityName, key, provider.Values[key]);
            }
        }
    }
}
