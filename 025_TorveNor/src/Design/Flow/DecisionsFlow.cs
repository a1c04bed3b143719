using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Annotations;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Utilities.validation.Rules;
using System.Linq;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Edit;
using TorveNor.ServiceLayer;
using TorveNor.Design.Form;

namespace TorveNor.Design.Flow
{
    #region FlowStepEventArgs Class

    /// <summary>
    /// Event argument class encapsulating information about a flow
    /// step event.
    /// </summary>
    /// <typeparam name="StepType">Generic type for the steps in the flow.</typeparam>
    public sealed class FlowStepEventArgs<StepType>: EventArgs where StepType : AbstractFlowStep
    {
        /// <summary>
        /// This flow that owns the step.
        /// </summary>
        public AbstractFlow<StepType> Flow { get; private set; }

        /// <summary>
        /// The flow step encapsulated by this event argument.
        /// </summary>
        public StepType FlowStep { get; private set; }

        /// <summary>
        /// Creates a new event argument object.
        /// </summary>
        /// <param name="flow">The flow that owns the step this is a flow step event.</param>
        /// <param name="flowStep">The flow step associated with the event.</param>
        public FlowStepEventArgs(AbstractFlow<StepType> flow, StepType flowStep)
        {
            this.Flow = flow;
            this.FlowStep = flowStep;
        }
    }
    #endregion

    #region FlowStepLinkEventArgs Class

    /// <summary>
    /// Event argument class encapsulating information about a flow
    /// step link event.
    /// </summary>
    /// <typeparam name="StepType">The generic type for the flow steps of the flow.</typeparam>
    public sealed class FlowStepLinkEventArgs<StepType>: EventArgs where StepType : AbstractFlowStep
    {
        /// <summary>
        /// The flow that owns the step link.
        /// </summary>
        public AbstractFlow<StepType> Flow { get; private set; }

        /// <summary>
        /// The flow step link.
        /// </summary>
        public StepConnection Link { get; private set; }

        /// <summary>
        /// Creates a new event argument object.
        /// </summary>
        /// <param name="flow">The flow that owns the step link this is a link event.</param>
        /// <param name="link">The flow step link associated with the event.</param>
        public FlowStepLinkEventArgs(AbstractFlow<StepType> flow, StepConnection link)
        {
            this.Flow = flow;
            Link = link;
        }
    }
    #endregion

    #region FlowAnnotationEventArgs Class

    /// <summary>
    /// Event argument class encapsulating information about a flow
    /// annotation event.
    /// </summary>
    public sealed class FlowAnnotationEventArgs : EventArgs
    {
        /// <summary>
        /// The flow that owns the link.
        /// </summary>
        public Flow Flow { get; private set; }
        /// <summary>
        /// The Annotation
        /// </summary>
        public FlowAnnotation Annotation { get; private set; }

        /// <summary>
        /// Creates a new event argument object.
        /// </summary>
        /// <param name="flow">The flow that owns the link this is a link event.</param>
        /// <param name="annotation">The flow annotation associated with the event.</param>
        public FlowAnnotationEventArgs(Flow flow, FlowAnnotation annotation)
        {
            this.Flow = flow;
            Annotation = annotation;
        }
    }
    #endregion




    #region FlowInputDataDescription Class

    /// <summary>
    /// This object describes one input data type needed by a Flow.
    /// </summary>
    [DataContract]
    [ValidationRules]
    [Writable]
    public class FlowInputDataDescription: INotifyPropertyChanged
    {
        /// <summary>
        /// Backing fields; the setters below raise PropertyChanged with the property name.
        /// </summary>
        string name;
        bool isList;
        bool canBeNull;
        DecisionsType type;

        /// <summary>
        /// Creates a new default flow input data description.
        /// </summary>
        public FlowInputDataDescription()
        {
            // The default type is string so that Type is never null on a new description.
            this.type = new QuameVex(typeof(string));
        }

        /// <summary>
        /// Creates a new flow input data description with the specified state.
        /// </summary>
        /// <param name="name">The name of the input parameter.</param>
        /// <param name="isList">If the input requires a list.</param>
        /// <param name="canBeNull">If the input can be nulled out.</param>
        /// <param name="type">The Type of the input parameter for the Flow.</param>
        public FlowInputDataDescription(string name, bool isList, bool canBeNull, DecisionsType type) 
            : this()
        {
            this.name = name;
            this.isList = isList;
            this.canBeNull = canBeNull;
            this.type = type;
        }

        /// <summary>
        /// Converts a data description to a flow input data description.
        /// </summary>
        public static FlowInputDataDescription Create(DataDescription data)
        {
            // Copies each field, including the editor attribute, from a general data description.
            return new FlowInputDataDescription
            {
                CanBeNull = data.CanBeNull,
                IsList = data.IsList,
                Name = data.Name,
                Type = data.Type,
                EditorAttribute = data.EditorAttribute
            };
        }

        /// <summary>
        /// Converts this data description to a generic data description.
        /// </summary>
        public DataDescription ToDataDescription()
        {
            // The fifth argument is always false for descriptions built from a workflow input.
            return new DataDescription(type, name, isList, canBeNull, false)
            {
                EditorAttribute = this.EditorAttribute
            };
        }

        /// <summary>
        /// The name of the input data.  If the Flow is called from another Flow, this name must be specified.
        /// </summary>
        [PropertyClassification(0, "Name", new string[] { "Input Data" })]
        [EmptyStringRule("Name must be specified")]
        [WritableValue]
        [DataMember]
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
                OnPropertyChanged("Name");
            }
        }

        /// <summary>
        /// The type of the incomming date, this is used when calling a flow from another flow.
        /// </summary>
        [PropertyClassification(1, "Type", new string[] { "Input Data" })]
        [NullRule("Type must be specified")]
        [WritableValue]
        [DataMember]
        public DecisionsType Type
        {
            get
            {
                return type;
            }
            set
            {
                type = value;
                OnPropertyChanged("Type");
            }
        }
        
        /// <summary>
        /// Determines if this input data should provide a list to the Flow.
        /// </summary>
        [PropertyClassification(2, "Is List", new string[] { "Input Data" })]
        [WritableValue]
        [DataMember]
        public bool IsList
        {
            get
            {
                return isList;
            }
            set
            {
                isList = value;
                OnPropertyChanged("IsList");
            }
        }

        /// <summary>
        /// Determines if this input data is allowed to be null.
        /// </summary>
        [PropertyClassification(3, "Can Be Null", new string[] { "Input Data" })]
        [WritableValue]
        [DataMember]
        public bool CanBeNull
        {
            get
            {
                return canBeNull;
            }
            set
            {
                canBeNull = value;
                OnPropertyChanged("CanBeNull");
            }
        }
        
        /// <summary>
        /// The optional PropertyEditor Attribute that describes with data element is used to capture this data
        /// </summary>
        [PropertyHidden]
        public PropertyEditorAttribute EditorAttribute { get; set; }

        /// <summary>
        /// Returns a string representing this object.
        /// </summary>
        /// <returns>A string representing this object</returns>
        public override string ToString()
        {
            // For example name "Items", type "Order", list gives "Items (Order[])"; a null name or
            // type becomes empty text.
            return String.Format("{0} ({1}{2})", 
                this.Name ?? "",
                this.Type != null ? this.Type.Name ?? "" : "",
                this.IsList ? "[]" : "");
        }

        /// <summary>
        /// clones a flow input data description.
        /// </summary>
        public FlowInputDataDescription Clone()
        {
            // since everything here is value items, a shallow copy will suffice:
            return (FlowInputDataDescription) this.MemberwiseClone();
        }

        /// <summary>
        /// Implementation of PropertyChanged pattern.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Implementation of PropertyChanged pattern.
        /// </summary>
        /// <param name="propertyName"></param>
        private void OnPropertyChanged(string propertyName)
        {
            // Does nothing when no handler is subscribed.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        internal static void InitValues()
        {
            
        }

        /// <summary>
        /// Shared by every instance; Dictionary is not safe for concurrent writes.
        /// </summary>
        internal static Dictionary<String, Type> editors = new Dictionary<string, Type>();
    }
    #endregion
}
