/*
 * Maps one movie record to the tests_dvd_titles table for the ORM and exposes it as a platform
 * entity with a display name, an empty description and a set of actions. The actions built in
 * GetEntityActions point at the private handlers below. Each handler changes a field on this same
 * instance, then saves it through a new ORM object, so the change reaches the table only through
 * that Store call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Data.DataTypes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;

namespace JaltaTec.UnitTests.Tests.Design.Reporting
{
    [ORMEntity("tests_dvd_titles")]
    [Exportable]
    public class MovieData : BaseORMEntity, IPlatformEntity
    {
        [ORMPrimaryKeyField("ID")]
        public string ID { get; set; }
        [ORMField("UPC", typeof(TextFieldConverter))]
        public string UPC { get; set; }
        [ORMField("DVD_Title", typeof(TextFieldConverter))]
        public string DVD_Title { get; set; }
        [ORMField("Studio", typeof(TextFieldConverter))]
        public string Studio { get; set; }
        [ORMField("Released", typeof(TextFieldConverter))]
        public string Released { get; set; }
        [ORMField("Status", typeof(TextFieldConverter))]
        public string Status { get; set; }
        [ORMField("Sound", typeof(TextFieldConverter))]
        public string Sound { get; set; }
        [ORMField("Versions", typeof(TextFieldConverter))]
        public string Versions { get; set; }
        /// <summary>
        /// Price, DVD_ReleaseDate and Favorite carry no TextFieldConverter, unlike the text
        /// columns, so they are mapped as their own decimal, date and bool types.
        /// </summary>
        [ORMField("Price")]
        public decimal Price { get; set; }
        [ORMField("Rating", typeof(TextFieldConverter))]
        public string Rating { get; set; }
        [ORMField("Year", typeof(TextFieldConverter))]
        public string Year { get; set; }
        [ORMField("Genre", typeof(TextFieldConverter))]
        public string Genre { get; set; }
        [ORMField("Aspect", typeof(TextFieldConverter))]
        public string Aspect { get; set; }
        [ORMField("DVD_ReleaseDate")]
        public DateTime DVD_ReleaseDate { get; set; }
        [ORMField("Timestamp", typeof(TextFieldConverter))]
        public string Timestamp { get; set; }
        [ORMField("Favorite")]
        public bool Favorite { get; set; }

        public string GetEntityShortName()
        {
            return "Movie Data";
        }

        public string GetEntityDescription()
        {
            return "";
        }

        /// <summary>
        /// Builds the action list fresh on each call, so it follows the current Favorite value: a
        /// record that is already a favorite gets only Change Title, and any other record gets Make
        /// Favorite first, then Change Title.
        /// </summary>
        public BaseActionType[] GetEntityActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            List<BaseActionType> actions = new List<BaseActionType>();
            if (!Favorite)
            {
                actions.Add(new ConfirmAction("Make Favorite", "",
                    new InvokeServiceMethod(this.MakeFavorite), "Favorite", "Make this a favorite?"));
            }
            // The title prompt starts out filled with the current DVD_Title, and its OK button is
            // labelled CHANGE TITLE.
            actions.Add(new GetStringAction("Change Title", "",
                new InvokeServiceParamMethod<String>(this.ChangeTitle), "Movie Title", "New Title", DVD_Title, GetTextType.ShortText) { OkActionName = "CHANGE TITLE", CancelActionName = null });

            return actions.ToArray();
        }

        /// <summary>
        /// Sets the title to the text the user entered and stores this whole instance.
        /// </summary>
        private void ChangeTitle(AbstractUserContext usercontext, string entityid, String answer)
        {
            this.DVD_Title = answer;
            ORM<MovieData> orm = new ORM<MovieData>();
            orm.Store(this);
        }
        /// <summary>
        /// After this runs, GetEntityActions no longer offers Make Favorite for the record.
        /// </summary>
        private void MakeFavorite(AbstractUserContext usercontext, string entityid)
        {
            this.Favorite = true;
            ORM<MovieData> orm = new ORM<MovieData>();
            orm.Store(this);
        }
    }
}
