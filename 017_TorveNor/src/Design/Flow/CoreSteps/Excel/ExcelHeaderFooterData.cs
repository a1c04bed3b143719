/*
 * Holds the left, center and right sections of one Excel header or footer as serializable,
 * editable settings. The base class reports Header from GetHeaderFooterType, ExcelFooterData
 * overrides it to report Footer, and ExcelHeaderData restates Header, so callers can tell the kind
 * from the method without testing the type.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.CoreSteps.Excel
{
    [Writable]
    [DataContract]
    [ValidationRules]
    public class ExcelHeaderFooterData
    {
        /// <summary>
        /// Each section starts as null, so any of the three may be left unset.
        /// </summary>
        [WritableValue]
        ExcelHeaderFooterSection leftSection = null;

        [WritableValue]
        ExcelHeaderFooterSection centerSection = null;

        [WritableValue]
        ExcelHeaderFooterSection rightSection = null;

        [PropertyClassification("Left Section", 1)]
        [DataMember]
        public ExcelHeaderFooterSection LeftSection
        {
            get{ return this.leftSection; }
            set{ this.leftSection = value; }
        }

        [PropertyClassification("Center Section", 2)]
        [DataMember]
        public ExcelHeaderFooterSection CenterSection
        {
            get { return this.centerSection; }
            set { this.centerSection = value; }
        }

        [PropertyClassification("Right Section", 2)]
        [DataMember]
        public ExcelHeaderFooterSection RightSection
        {
            get { return this.rightSection; }
            set { this.rightSection = value; }
        }

        /// <summary>
        /// Built from the runtime type name, so each subclass gets its own short name.
        /// </summary>
        public string GetEntityShortName()
        {
            return TorveNor.StringUtils.SplitCamelCaseString(this.GetType().Name, false);
        }

        public string GetEntityDescription()
        {
            return null;
        }

        /// <summary>
        /// Virtual so that the subclasses below can report their own kind; the base value is
        /// Header.
        /// </summary>
        public virtual ExcelHeaderFooterType GetHeaderFooterType()
        {
            return ExcelHeaderFooterType.Header;
        }
    }

    [Writable]
    [DataContract]
    [ValidationRules]
    public class ExcelHeaderData : ExcelHeaderFooterData
    {

        public override ExcelHeaderFooterType GetHeaderFooterType()
        {
            return ExcelHeaderFooterType.Header;
        }
    }

    [Writable]
    [DataContract]
    [ValidationRules]
    public class ExcelFooterData : ExcelHeaderFooterData
    {
        public override ExcelHeaderFooterType GetHeaderFooterType()
        {
            return ExcelHeaderFooterType.Footer;
        }
    }
}
