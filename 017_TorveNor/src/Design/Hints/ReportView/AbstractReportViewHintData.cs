/*
 * Abstract data-contract base for report-view hints; its twelve KnownType entries let a data
 * contract serializer handle those subtypes where the base type is declared.
 */
using System.Runtime.Serialization;

namespace TorveNor.Design.Hints.ReportView
{
    [DataContract]
    [KnownType(typeof(ReportViewRefreshHintData))]
    [KnownType(typeof(ReportViewSaveHintData))]
    [KnownType(typeof(ReportViewSearchHintData))]
    [KnownType(typeof(ReportViewSelectorHintData))]
    [KnownType(typeof(PrintReportHintData))]
    [KnownType(typeof(ReportViewActionsHintData))]
    [KnownType(typeof(ReportViewColumnHeaderHintData))]
    [KnownType(typeof(ReportViewFavoritesHintData))]
    [KnownType(typeof(ReportViewGroupActionButtonHintData))]
    [KnownType(typeof(ReportViewPreviewAreaHintData))]
    [KnownType(typeof(ReportViewSwitchHintData))]
    [KnownType(typeof(RuntimeAddColumnsHintData))]

    public abstract class AbstractReportViewHintData : AbstractHintData
    {
        /// <summary>
        /// Protected, so instances come only through derived hint classes.
        /// </summary>
        protected AbstractReportViewHintData()
        { }
    }
}
