/*
 * Models one stored state in a folder's workflow, with its display name, sort order, color,
 * optional parent state, and completion flags and timestamps. Setting Completed to true stamps the
 * completion time, and BeforeSave turns the started and completed timestamps into
 * TimeSpentInSeconds before the record is written. Current is worked out on each read by comparing
 * the owning folder's State with this state's parent name or its own name. CreateAssignment finds
 * or creates an Assignment bound to the state name. That Assignment is handled by
 * FolderOpenAssignmentHandler, which offers a single action that opens the folder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Design;
using TorveNor.Design.Properties;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Assignments;
using NorbeTix.UI.Utilities;
using System.Xml.Serialization;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.ServiceLayer.Services.Folder
{
    [DataContract]
    [ORMEntity]
    public class FolderState : TorveNor.ServiceLayer.AbstractFolderEntity, INeverIndex, System.IComparable
    {
        /// <summary>
        /// Key used by the ORM mapper; the hidden FolderStateId property exposes it for
        /// serialization.
        /// </summary>
        [ORMPrimaryKeyField]
        string folderStateId;

        [DataMember]
        [PropertyHidden]
        public String FolderStateId
        {
            get { return folderStateId; }
            set { folderStateId = value; }
        }

        /// <summary>
        /// Stored in the state_order column; it drives both the sort in CompareTo and the default
        /// color choice.
        /// </summary>
        [ORMField("state_order")]
        int order;

        [DataMember]
        [PropertyClassificationAttribute(0, "State Name", "Folder State Setup")]
        public override string EntityName
        {
            get
            {
                return base.EntityName;
            }
            set
            {
                base.EntityName = value;
            }
        }

        [DataMember]
        [PropertyClassificationAttribute(1, "State Description", "Folder State Setup")]
        public override string EntityDescription
        {
            get
            {
                return base.EntityDescription;
            }
            set
            {
                base.EntityDescription = value;
            }
        }

        [DataMember]
        [PropertyClassificationAttribute(2, "State Description", "Order")]
        public int Order
        {
            get { return order; }
            set { order = value; }
        }

        /// <summary>
        /// Stored through an XML-serializing converter; null means no color was chosen, and the
        /// Color getter then falls back to a palette entry.
        /// </summary>
        [ORMField(typeof(ORMXmlSerializedFieldConverter))]
        DesignerColor color;

        [DataMember]
        [PropertyClassificationAttribute(3, "State Description", "State Color")]
        public DesignerColor Color
        {
            get
            {               
                // The fallback is computed on every read and never written back to the field, so a
                // state without a saved color follows its current order.
                if (color==null)
                {
                    
                    var colors = DesignerSettings.Instance.GetAllDefaultColors();
                    if(!string.IsNullOrEmpty(ParentStateName))
                    {
                        Array.Reverse(colors);
                    }

                    // Wraps the order into the palette by repeated subtraction: with eight default
                    // colors, order 10 becomes 2 and order 17 becomes 1.
                    int index = order;
                    while (index >= DesignerSettings.Instance.GetAllDefaultColors().Length)
                    {
                        index = index - DesignerSettings.Instance.GetAllDefaultColors().Length;
                    }

                    // A negative order skips the loop and lands here, so it takes the first
                    // palette color.
                    if (index < 0) index = 0;

                    return DesignerSettings.Instance.GetAllDefaultColors()[index];
                }
                else
                {
                    return color;
                }                
            }
            set { color = value; }
        }

        /// <summary>
        /// Set for a sub-state; Current then matches the folder's State against this name instead
        /// of the state's own name.
        /// </summary>
        [ORMField]
        string parentStateName;

        [DataMember]
        [PropertyClassificationAttribute(4, "Parent State Name", "State Color")]
        public string ParentStateName
        {
            get
            {
                return parentStateName;
            }
            set
            {
                parentStateName = value;
            }
        }

        [ORMField]
        bool completed;

        [DataMember]
        [PropertyClassificationAttribute(4, "Is Completed", "State Color")]
        public bool Completed
        {
            get { return completed; }
            set 
            { 
                // Only a change from not completed to completed stamps the completion time, which
                // BeforeSave then uses for TimeSpentInSeconds.
                if (value && !completed)
                    this.completedDateTime = DateUtilities.FastNow();
                // Setting false leaves completedDateTime as it was; completing again later takes a
                // new stamp.
                completed = value;
            }
        }

        [ORMField]
        DateTime? completedDateTime;
        [DataMember]
        [PropertyHidden]
        public DateTime? CompletedDateTime
        {
            get { return completedDateTime; }
            set { completedDateTime = value; }
        }

        [ORMField]
        DateTime? startedDateTime;

        [DataMember]
        [PropertyHidden]
        public DateTime? StartedDateTime
        {
            get { return startedDateTime; }
            set { startedDateTime = value; }
        }

        [ORMField]
        string fromState;

        [DataMember]
        [PropertyHidden]
        public String FromState
        {
            get { return fromState; }
            set { fromState = value; }
        }
        [ORMField]
        string toState;

        [DataMember]
        [PropertyHidden]
        public String ToState
        {
            get { return toState; }
            set { toState = value; }
        }

        [ORMField]
        bool startedFromNonSequentialStatePath;

        [DataMember]
        [PropertyHidden]
        public Boolean StartedFromNonSequentialStatePath
        {
            get { return startedFromNonSequentialStatePath; }
            set { startedFromNonSequentialStatePath = value; }
        }
        [ORMField]
        bool completedFromNonSequentialStatePath;

        [DataMember]
        [PropertyHidden]
        public Boolean CompletedFromNonSequentialStatePath
        {
            get { return completedFromNonSequentialStatePath; }
            set { completedFromNonSequentialStatePath = value; }
        }

        [ORMField]
        int? timeSpentInSeconds;

        [DataMember]
        [PropertyHidden]
        public int? TimeSpentInSeconds
        {
            get { return timeSpentInSeconds; }
            set { timeSpentInSeconds = value; }
        }

        [DataMember]
        [PropertyHidden]
        public Boolean Current
        {
            get
            {
                // A completed state is never current, even if the folder's State still names it.
                if (this.Completed)
                    return false;

                // Without a folder there is no State to compare, so the state counts as not
                // current.
                if (GetFolder() == null)
                    return false;

                // Sub-states compare the raw folder State with the parent name, so every
                // incomplete sub-state of the active parent reads as current.
                if (!String.IsNullOrEmpty(this.ParentStateName))
                    return GetFolder().State == this.ParentStateName;
                    
                // Top-level states compare EntityName with the folder State after its custom HTML
                // is converted to ASCII; the raw State is not what gets matched.
                return StringUtils.ConvertCustomHtmlToAscii(GetFolder().State) == this.EntityName;
            }
            // Assigned values are discarded; the value always comes from the getter above.
            set
            {
            }
        }

        public FolderState()
        {
        }
        public override void BeforeSave()
        {
            base.BeforeSave();
            // Runs only when both timestamps exist; for example, started at 10:00:00 and completed
            // at 10:05:30.7 gives 330, because the cast drops the fractional seconds.
            if (this.startedDateTime != null && this.completedDateTime != null)
            {
                timeSpentInSeconds = (int)(((DateTime)this.completedDateTime).Subtract((DateTime)this.startedDateTime).TotalSeconds);
            }
        }
        /// <summary>
        /// Returns an empty array for any user context and action types, so folder states offer no
        /// actions.
        /// </summary>
        public override TorveNor.ServiceLayer.Actions.BaseActionType[] GetActions(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, TorveNor.ServiceLayer.Actions.EntityActionType[] types)
        {
            List<TorveNor.ServiceLayer.Actions.BaseActionType> actions = new List<BaseActionType>();
            return actions.ToArray();
        }

        public Assignment CreateAssignment()
        {
            // Reuses the first assignment in the same folder whose ValidOnlyInFolderState equals
            // this state's name, so a matching assignment is returned instead of creating another.
            var assignment = Folder.GetEntitiesInFolder<Assignment>(this.EntityFolderID).FirstOrDefault((a) =>
            {
                return (a.ValidOnlyInFolderState == this.EntityName);
            });

            if (assignment != null)
            {
                return assignment;
            }

            assignment = new Assignment();

            assignment.EntityFolderID = EntityFolderID;
            // The lookup above matches by state name, so renaming the state leaves existing
            // assignments bound to the old name.
            assignment.ValidOnlyInFolderState = this.EntityName;
            // A state named Review, for example, yields an assignment named "Review [Assignment]".
            assignment.EntityName = this.EntityName + " [Assignment]";

            // The handler gives the assignment an Open action to the folder, and the notification
            // handler is its only escalation handler.
            assignment.Handler = new FolderOpenAssignmentHandler();
            assignment.EscalationHandlers = new IAssignmentEscalationHandler[] { new AssignmentNotificationHandler() };
            assignment.Store();

            return assignment;
        }

        public int CompareTo(object obj)
        {
            if (obj is FolderState)
            {
                // Orders are compared first; equal orders fall back to names, with null treated as
                // empty. So orders 1 and 2 sort by number, while two order-3 states named Closed
                // and Open sort by name.
                int objOrder = (obj as FolderState).Order;
                if (objOrder == this.Order)
                {
                    return (this.EntityName ?? "").CompareTo((obj as FolderState).EntityName??"");
                }
                else
                {
                    return this.Order.CompareTo(objOrder);
                }
            }
            else
            {
                // Anything that is not a FolderState compares as equal rather than throwing.
                return 0;
            }
        }

    }


    /// <summary>
    /// Handler attached by CreateAssignment; neither method looks at anything beyond the assignment
    /// passed in.
    /// </summary>
    [Writable]
    public class FolderOpenAssignmentHandler : IAssignmentHandler
    {
        public BaseActionType[] GetAssignmentActions(AbstractUserContext userContext, Assignment assignment)
        {
            // The single action is labeled Open and targets the assignment's EntityFolderID.
            return new BaseActionType[] { new NavigateToFolderAction("Open", null, null, assignment.EntityFolderID) };
        }

        public string GetEntityShortName(Assignment assignment)
        {
            // Every assignment gets the same fixed short name, whatever state it belongs to.
            return "Assignment";
        }
    }
}
