/*
 * Serializable data-contract struct pairing a Label string with a BaseActionType action; assigning
 * it copies both fields.
 */
using System;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Actions;

namespace TorveNor.Design.Properties
{
	[DataContract]
	public struct EntityInformation
	{
        private string label;

		[DataMember]
        public string Label
		{
            get { return label; }
            set { label = value; }
		}

        private BaseActionType action;
        [DataMember]
        public BaseActionType Action{
		    get { return action;}
		    set { action = value;}
	    }

    }
}
