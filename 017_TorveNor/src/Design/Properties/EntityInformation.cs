/*
 * Serializable value pairing a label with an action type, both exposed as data members so they
 * travel together through the data contract.
 */
using System;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Data.DataTypes;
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
        public BaseActionType Action
        {
            get { return action; }
            set { action = value; }
        }
    }
}
