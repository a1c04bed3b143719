/*
 * Describes one output of a data flow and where its value lands in form data. The constructor
 * copies the output's type, name, list flag and null flag from a DataDescription and pre-fills the
 * target form data name from the output name. GetDataDescription and ToString both rebuild a
 * description under that form data name. The three behaviour properties (Ignore, ForceRefresh,
 * FormDataName) raise PropertyChanged, but only when the value actually changes; the four
 * descriptive properties raise no notification.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace NorbeTix.UI.Forms
{
    [Writable]
    [CategoryClassification(10, "Information")]
    [CategoryClassification(20, "Behaviour")]
    public class FormDataFlowOutput : INotifyPropertyChanged
    {
        /// <summary>
        /// The four descriptive properties below read and write their fields directly and raise no
        /// PropertyChanged, unlike the behaviour properties further down.
        /// </summary>
        [ReadonlyEditor]
        [WritableValue]
        [PropertyClassification(20, "Output Type", "Information")]
        public DecisionsType OutputType
        {
            get { return type; }
            set { type = value; }
        }

        [ReadonlyEditor]
        [WritableValue]
        [PropertyClassification(10, "Output Name", "Information")]
        public string OutputName
        {
            get { return name; }
            set { name = value; }
        }

        [ReadonlyEditor]
        [WritableValue]
        [PropertyClassification(30, "Is List", "Information")]
        public bool IsList
        {
            get { return isList; }
            set { isList = value; }
        }

        [WritableValue]
        [PropertyHidden]
        public bool CanBeNull
        {
            get { return canBeNull; }
            set { canBeNull = value; }
        }

        [WritableValue]
        [PropertyClassification(10, "Ignore Output", "Behaviour")]
        public bool Ignore
        {
            get
            {
                return ignore;
            }
            set
            {
                // Returning early on an unchanged value means listeners hear only real changes;
                // ForceRefresh and FormDataName use the same guard.
                if (ignore == value)
                    return;
                ignore = value;
                OnPropertyChanged("Ignore");
            }
        }
        bool ignore = false;

        [WritableValue]
        [PropertyClassification(11, "Refresh all the components listening to this data name", "Behaviour")]
        public bool ForceRefresh
        {
            get
            {
                return forceRefresh;
            }
            set
            {
                if (forceRefresh == value)
                    return;
                forceRefresh = value;
                OnPropertyChanged("ForceRefresh");
            }
        }
        bool forceRefresh = false;

        [WritableValue]
        [PropertyClassification(20, "Form Data Name", "Behaviour")]
        [PropertyHiddenByValue("Ignore", true, true)]
        public string FormDataName
        {
            get
            {
                return formDataName;
            }
            set
            {
                if (formDataName == value)
                    return;
                formDataName = value;
                OnPropertyChanged("FormDataName");
            }
        }
        private string formDataName;

        private DecisionsType type;
        private string name;
        private bool isList;
        private bool canBeNull;

        // begin INPCImplement
        public event PropertyChangedEventHandler PropertyChanged = null;

        /// <summary>
        /// Sends the property name to any subscribers; with no subscribers the null check skips the
        /// call.
        /// </summary>
        private void OnPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        // end INPCImplement
        


        public FormDataFlowOutput()
        {
        }

        /// <summary>
        /// A null description throws ArgumentNullException before any field is set.
        /// </summary>
        public FormDataFlowOutput(DataDescription data)
        {
            if (data == null)
                throw new ArgumentNullException("data");

            type = data.Type;
            name = data.Name;
            this.isList = data.IsList;
            this.canBeNull = data.CanBeNull;

            this.ignore = false;
            // The setter is used here, so the change notification path runs as well. For an output
            // named "Total", the form data name becomes "Flow: Total".
            FormDataName = string.Format("Flow: {0}", data.Name);
        }

        /// <summary>
        /// The result carries the flow output's type and flags under the form data name, not under
        /// the output name. It is null when the output is ignored or the form data name is null,
        /// empty or whitespace, so callers must handle null.
        /// </summary>
        public DataDescription GetDataDescription()
        {
            if (ignore || string.IsNullOrWhiteSpace(formDataName))
                return null;
            return new DataDescription(type, formDataName, isList, canBeNull, false);
        }

        /// <summary>
        /// For an ignored output named "Flow: Total" this gives "Flow: Total Ignored". Otherwise it
        /// returns the text of the description GetDataDescription would build. With a blank form
        /// data name it falls back to object.ToString, which gives the type name.
        /// </summary>
        public override string ToString()
        {
            if (!string.IsNullOrWhiteSpace(FormDataName))
            {
                if (ignore)
                {
                    return  FormDataName + " Ignored";
                }
                return new DataDescription(type, formDataName, isList, canBeNull, false).ToString();
            }


            return base.ToString();
        }
    }
}
