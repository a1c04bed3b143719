/*
 * Holds a record of one folder state change, attached as extension data to a Comment and marked
 * obsolete: the old state name, the new state name and the elapsed time. Users cannot set it, and
 * ToString renders the three values as one line of text.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.ServiceLayer.Services.Comment;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Email;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Folder
{
    [Obsolete]
    [DataContract]
    [ExtensionForType(typeof(TorveNor.ServiceLayer.Services.Comment.Comment))]
    [Exportable]
    [Writable]
    public class FolderStateChange : AbstractEntityExtensionData
    {
        public override bool IsUserSettable => false;

        [ORMField]
        [WritableValue]
        string oldState;

        [DataMember]
        public string OldState
        {
            get { return oldState; }
            set { oldState = value; }
        }

        [ORMField]
        [WritableValue]
        string newState;

        [DataMember]
        public string NewState
        {
            get { return newState; }
            set { newState = value; }
        }

        /// <summary>
        /// Saved as a tick count; the TimeElapsed property converts both ways, so 90 seconds is
        /// stored as 900,000,000 ticks.
        /// </summary>
        [ORMField]
        [WritableValue]
        long timeElapsed;

        [DataMember]
        public TimeSpan TimeElapsed
        {
            get { return new TimeSpan(timeElapsed); }
            set { timeElapsed = value.Ticks; }
        }

        public override string ToString()
        {
            return string.Format("State {0} to {1} Time Elapsed:{2}", OldState, NewState, TimeElapsed);
        }
    }
}
