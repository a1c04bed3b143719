/*
 * Holds workbook-wide header and footer settings for DataContract serialization and the
 * configuration store, and raises PropertyChanged from every setter. The flags DifferentFirstPage
 * and DifferentEvenOdd decide which of the four ExcelWorksheetHeaderFooterData sets the editor
 * shows. The first page set goes with DifferentFirstPage, the odd and even sets with
 * DifferentEvenOdd, and the default set appears otherwise. ClearExisting decides whether
 * AppendType is shown.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Utilities.validation;

namespace TorveNor.Design.Flow.CoreSteps.Excel
{
    /// <summary>
    /// Header/footer settings applied to every worksheet of a workbook: what to do with the existing
    /// ones, and the header/footer for the first, odd, even or all pages.
    /// </summary>
    [Writable]
    [DataContract]
    [ValidationRules]
    public class ExcelWorkbookHeadersFooters : INotifyPropertyChanged
    {
        /// <summary>
        /// Fields carry WritableValue for the configuration store and the properties carry
        /// DataMember, so both share one backing value per setting.
        /// </summary>
        [WritableValue]
        private ExistingHeaderFooterHandling clearExisting;

        [WritableValue]
        private AppendHeaderFooterType appendType;

        [WritableValue]
        private bool differentFirstPage;

        [WritableValue]
        private bool differentEvenOdd;

        /// <summary>
        /// Each page set is a separate object; a setter replaces the whole object and announces
        /// only the property it belongs to.
        /// </summary>
        [WritableValue]
        private ExcelWorksheetHeaderFooterData firstPageHeaderFooter;

        [WritableValue]
        private ExcelWorksheetHeaderFooterData oddPageHeaderFooter;

        [WritableValue]
        private ExcelWorksheetHeaderFooterData evenPageHeaderFooter;

        [WritableValue]
        private ExcelWorksheetHeaderFooterData defaultHeaderFooter;

        [DataMember]
        [PropertyClassification("Existing Headers/Footers", 1)]
        public ExistingHeaderFooterHandling ClearExisting
        {
            get { return clearExisting; }
            // Each setter raises PropertyChanged with its own property name; ClearExisting,
            // DifferentFirstPage and DifferentEvenOdd are the values other properties' visibility
            // depends on.
            set
            {
                clearExisting = value;
                this.OnPropertyChanged("ClearExisting");
            }
        }

        /// <summary>
        /// Uses the reversed form of the condition, as DefaultHeaderFooter does, so it is hidden
        /// when ClearExisting is ClearAll.
        /// </summary>
        [DataMember]
        [PropertyClassification("Append New Headers/Footers", 2)]
        [PropertyHiddenByValue("ClearExisting", ExistingHeaderFooterHandling.ClearAll, true)]
        public AppendHeaderFooterType AppendType
        {
            get { return appendType; }
            set
            {
                appendType = value;
                this.OnPropertyChanged("AppendType");
            }
        }

        /// <summary>
        /// Independent of DifferentEvenOdd; both may be set, giving first, odd and even sets
        /// together.
        /// </summary>
        [DataMember]
        [PropertyClassification("Different First Page", 3)]
        public bool DifferentFirstPage
        {
            get { return differentFirstPage; }
            set
            {
                differentFirstPage = value;
                this.OnPropertyChanged("DifferentFirstPage");
            }
        }

        [DataMember]
        [PropertyClassification("Different on Even/Odd Pages", 4)]
        public bool DifferentEvenOdd
        {
            get { return differentEvenOdd; }
            set
            {
                differentEvenOdd = value;
                this.OnPropertyChanged("DifferentEvenOdd");
            }
        }

        [DataMember]
        [PropertyClassification("First Page", 5)]
        [PropertyHiddenByValue("DifferentFirstPage", true, false)]
        [EmbeddedEditor]
        public ExcelWorksheetHeaderFooterData FirstPageHeaderFooter
        {
            // May be null until set; nothing here creates a default set.
            get { return firstPageHeaderFooter; }
            set
            {
                firstPageHeaderFooter = value;
                this.OnPropertyChanged("FirstPageHeaderFooter");
            }
        }

        [DataMember]
        [PropertyClassification("Odd Pages", 6)]
        [PropertyHiddenByValue("DifferentEvenOdd", true, false)]
        [EmbeddedEditor]
        public ExcelWorksheetHeaderFooterData OddPageHeaderFooter
        {
            get { return oddPageHeaderFooter; }
            set
            {
                oddPageHeaderFooter = value;
                this.OnPropertyChanged("OddPageHeaderFooter");
            }
        }

        [DataMember]
        [PropertyClassification("Even Pages", 7)]
        [PropertyHiddenByValue("DifferentEvenOdd", true, false)]
        [EmbeddedEditor]
        public ExcelWorksheetHeaderFooterData EvenPageHeaderFooter
        {
            get { return evenPageHeaderFooter; }
            set
            {
                evenPageHeaderFooter = value;
                this.OnPropertyChanged("EvenPageHeaderFooter");
            }
        }

        /// <summary>
        /// Same condition as the odd and even sets but with the last flag reversed, so it appears
        /// exactly when those two are hidden.
        /// </summary>
        [DataMember]
        [PropertyClassification("Default", 8)]
        [PropertyHiddenByValue("DifferentEvenOdd", true, true)]
        [EmbeddedEditor]
        public ExcelWorksheetHeaderFooterData DefaultHeaderFooter
        {
            get { return defaultHeaderFooter; }
            set
            {
                defaultHeaderFooter = value;
                this.OnPropertyChanged("DefaultHeaderFooter");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
