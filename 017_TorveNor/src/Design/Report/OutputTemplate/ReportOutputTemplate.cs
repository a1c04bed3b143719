using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;

namespace TorveNor.Design.Report.OutputTemplate
{
    /// <summary>
    /// Base of the report output templates kept in folders. One template of a kind can be the
    /// default; TemplateType tells how the output is rendered.
    /// </summary>
    [Writable]
    [ORMEntity]
    public abstract class ReportOutputTemplate : TorveNor.ServiceLayer.AbstractFolderEntity
    {
        [ORMPrimaryKeyField]
        [WritableValue]
        string templateId;

        [ORMField]
        [WritableValue]
        bool isDefault;

        [PropertyHidden]
        public string TemplateID
        {
            get { return this.templateId; }
            set { this.templateId = value; }
        }

        [PropertyHidden]
        public bool IsDefault
        {
            get { return this.isDefault; }
            set { this.isDefault = value; }
        }

        public abstract OutputTemplateType TemplateType { get; }

        public void SaveTemplate()
        {
            this.Store();
        }

        public void DeleteTemplate()
        {
            this.Delete();
        }
    }
}
