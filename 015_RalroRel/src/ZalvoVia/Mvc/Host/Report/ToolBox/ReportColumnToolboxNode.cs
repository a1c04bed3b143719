/*
 * Represents a report column as a toolbox tree node whose data is the column name. Whenever the
 * used flag is assigned, the node switches its icon style key between an active-field and an
 * inactive-field icon.
 */
using ZalvoVia.Mvc.Host.Tree;
using TorveNor.Design.Report;

namespace ZalvoVia.Mvc.Host.Report.ToolBox
{
    public class ReportColumnToolboxNode : ReportElementNodeBase<string>
    {
        private bool isUsed;


        public ReportColumnToolboxNode(string colName, string label, string description) : base(colName, label, description)
        {
            // The constructor runs this while isUsed is still false, so a new node shows the
            // inactive icon from the start.
            this.UpdateNodeIconStyle();
        }


        public bool IsUsed
        {
            get { return isUsed; }
            // Every assignment recomputes the icon key, even when the value does not change.
            set
            {
                isUsed = value;
                UpdateNodeIconStyle();
            }
        }

        public string ElementRegistrationId { get; set; }

        private void UpdateNodeIconStyle()
        {
            if (isUsed)
            {
                NodeIconStyleKey = "Icons.ActiveField";
            }
            else
            {
                NodeIconStyleKey = "Icons.InactiveField";
            }
        }
    }
}
