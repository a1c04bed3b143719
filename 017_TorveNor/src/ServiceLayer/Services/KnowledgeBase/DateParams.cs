/*
 * Holds a nullable date range with an identifier, and reports an ordering problem between its two
 * dates as a validation issue. Each date setter raises PropertyChanged so bound views refresh, and
 * GetValidationIssues reads the current values whenever it is called.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;

namespace TorveNor.ServiceLayer.Services.KnowledgeBase
{
    [Serializable]
    [ValidationRules]
    public class DateParams : IValidationSource , INotifyPropertyChanged
    {
        DateTime? hideFrom;

        [DateTimeEditor]
        [PropertyClassification(new string[]{"Alert Period"}, "Hide From", 0)]
        [RequiredProperty("Hide From is Required")]
        public DateTime? HideFrom
        {
            get { return hideFrom; }
            // HideUntil is also announced because its validity depends on HideFrom, so listeners
            // recheck it when only the start changes.
            set { hideFrom = value; OnPropertyChanged("HideFrom"); OnPropertyChanged("HideUntil"); }
        }

        DateTime? hideUntil;

        [DateTimeEditor]
        [PropertyClassification(new string[]{"Alert Period"}, "Hide Until", 1)]
        [RequiredProperty("Hide Until is Required")]
        public DateTime? HideUntil
        {
            get { return hideUntil; }
            set { hideUntil = value; OnPropertyChanged("HideUntil"); }
        }

        string id;

        [PropertyHidden]
        public string ID
        {
            get { return id; }
            set { id = value; }
        }

        public DateParams(string id)
        {
            this.id = id;
        }

        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> breakList = new List<ValidationIssue>();
            DateTime? from = this.HideFrom;
            DateTime? until = this.HideUntil;

            // Only compared when both dates are set, so a missing date yields no issue here; equal
            // dates pass.
            if(from != null && until != null && from > until)
            {
                // The issue is tied to HideUntil at Fatal level.
                breakList.Add(new ValidationIssue(this, "Hide Until DateTime cannot be Less than Hide From", null, BreakLevel.Fatal, "HideUntil"));
            }

            return breakList.ToArray();
        }

        public event PropertyChangedEventHandler PropertyChanged;

       protected virtual void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the event is null and nothing is raised.
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
