#if !MagicMVC && !MagicCore
using GemBox.Spreadsheet;
#endif
using System.Web;
using System.Web.UI;
using System.Xml.XPath;

using TorveNor.Data;
using TorveNor.Design.Flow;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.CMS.Content;
using TorveNor.ServiceLayer.Services.CMS.Editing;

namespace TorveNor.ServiceLayer.Services.CMS.Templates
{
    public class Merging
    {
        private bool _isPreview;

        public bool IsPreview
        {
            get { return _isPreview; }
            set { _isPreview = value; }
        }
    }
}
