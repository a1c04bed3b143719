/*
 * Enumerations for timeline settings: on/off state, entry kinds, expansion view, and ordering by
 * state or by sequence.
 */
namespace JaltaTec.UnitTests.Web.PageModels.PageControls.FolderTimeLineSilverPart.Sections
{
    //TimeLine Filters
    public enum Toggle { On, Off }
    public enum Filters { Info, Comment, Assignment, Files, Data, Percentage }
    public enum ViewBy { Default, Expanded, Collapsed }
    public enum ShowBy { State, Sequential }
}
