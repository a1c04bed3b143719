/*
 * Drives a report chart's entry filter panel: its label rows with their switch, color, edit, move
 * and remove actions, grouping of labels, added labels and the personalization scope. Rows are
 * found by their trimmed label text. Group and scope choices go through a callout action menu
 * built on the layer's driver. Text edits are committed with layer.Tabout. The Assert methods poll
 * for up to 5 seconds through layer.WaitUntil, then assert on the last captured value. GroupLabels
 * follows a fixed order: turn grouping on, tick labels, choose Group, then type the name.
 */
using System;
using System.Linq;
using JaltaTec.UnitTests.Web.Extenders;
using Decisions.UnitTests.Web.PageModels.Action;
using TorveNor.Design.Page.Personalization;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;

namespace Decisions.UnitTests.Web.PageModels.PageControls.Reports
{
    public class ChartEntryFilter
    {
        /// <summary>
        /// Every element lookup in this class is scoped to this container.
        /// </summary>
        private readonly IWebElement filterContainer;
        /// <summary>
        /// Supplies the driver, the waits and Tabout, and is the parent of the color picker dialog.
        /// </summary>
        private readonly ChartFilterLayer layer;
        internal ChartEntryFilter( IWebElement filterContainer, ChartFilterLayer layer )
        {
            this.layer = layer;
            this.filterContainer = filterContainer;
        }
        /// <summary>
        /// These properties run a new query on every access, so each use gets the element as it is
        /// in the page now.
        /// </summary>
        private IWebElement MultiSelectIcon => filterContainer.FindElementSafeWithWait( By.ClassName( "dp-chart-entry-filter__multiselect-icon" ) );
        private IWebElement AddLabelIcon => filterContainer.FindElementSafeWithWait( By.ClassName( "dp-chart-entry-filter__add-icon" ) );
        private IWebElement ScopeSelectIcon => filterContainer.FindElementSafeWithWait( By.ClassName( "dp-p12n-scope__button" ) );
        private IWebElement[] labelRows => filterContainer.FindElementsSafe( By.ClassName( "dp-chart-entry-filter-row__label" ) ).ToArray();
        private CalloutActionLayer GetActionLayer() => new CalloutActionLayer( layer.GetDriver() );

        /// <summary>
        /// Takes the first row whose trimmed text equals labelName exactly, including case. If none
        /// matches, it fails with a list of the labels that do exist. Otherwise it returns the
        /// enclosing filter row.
        /// </summary>
        private IWebElement GetRowContainerByLabel( string labelName )
        {
            var labelElement = labelRows.FirstOrDefault( x => x.Text.Trim().Equals( labelName ) );
            FrameworkUnitTestAssertion.AssertNotNull( labelElement, "Fail: No label found by name '" + labelName + "'. Available labels " + string.Join( ", ", labelRows.Select( x => x.Text.Trim() ).ToArray() ) );
            return labelElement.FindParent( ".dp-chart-entry-filter-row" );
        }

        /// <summary>
        /// ToggleGroupingView only turns grouping on if it is currently off. If it is already
        /// active, the toggle cancels it instead.
        /// </summary>
        public void GroupLabels( string[] labelsToGroup, string newGroupName )
        {
            ToggleGroupingView(); // this is to put the grouping view on
            foreach( var label in labelsToGroup )
                SelectLabelForGrouping( label );     // this stands for selecting labels by checkbox to put them into a new group
            
            DoGroupOrCancel( true );  // apply the grouping change. so choosing "Group" in the action menu
            
            // After Group is chosen, a name editor appears for the new group; the name cannot be
            // typed without it.
            var renameInput = filterContainer.FindElementSafeWithWait( By.ClassName( "dp-chart-entry-filter-row__label-editor" ) );
            FrameworkUnitTestAssertion.AssertNotNull( renameInput, "Fail: Input box for setting group name is not shown" );
            
            renameInput.SendKeys( newGroupName );     // set the group name
            layer.Tabout();                           // finish the apply of grouping by pressing on any where else.
        }

        /// <summary>
        /// Checkbox ids are the label values that SelectLabelForGrouping clicks by id. The
        /// comparison keeps page order, so an expected {"A","B"} does not match checked {"B","A"}.
        /// </summary>
        public void AssertSelectedLabels( string[] labels )
        {
            string[] selectedLabels = new string[0];
            bool isMatched = false;
            layer.WaitUntil( () => isMatched = ( selectedLabels = filterContainer
                    .FindElementsSafe( By.ClassName( "dpc-checkbox__input" ) )
                    .Where( e => e.Selected )
                    .Select( e => e.GetAttribute( "id" ) )
                    .ToArray()
                ).SequenceEqual( labels ), TimeSpan.FromSeconds( 5 ) );

            FrameworkUnitTestAssertion.Assert( isMatched, "Fail: Selected labels not matching, Expected : " + string.Join( ", ", labels ) + ", Actual : " + string.Join( ", ", selectedLabels ) );
        }

        public void AssertLabelRowsCount( int count )
        {
            var actaulCount = 0;
            // The count is read into actaulCount inside the wait, so a failed assert reports the
            // last count seen.
            layer.WaitUntil( () => count == (actaulCount = filterContainer.FindElementsSafe( By.ClassName( "dp-chart-entry-filter-row" ) ).Count ), TimeSpan.FromSeconds( 5 ) );
            FrameworkUnitTestAssertion.Assert( count == actaulCount, "Fail: Selected labels not matching, Expected : " + string.Join( ", ", count ) + ", Actual : " + string.Join( ", ", actaulCount ) );
        }

        public void ToggleGroupingView()
        {
            // The active modifier class marks grouping as on. Turning it off goes through Cancel
            // in the action menu, while a plain click on the icon turns it on.
            if( MultiSelectIcon.HasClass( "dp-chart-entry-filter__multiselect-icon--active" ) )
                DoGroupOrCancel( false );
            else
                MultiSelectIcon.Click();
        }

        public bool IsGroupingViewOn( bool condition = true )
        {
            bool isMatched = false;
            // The view counts as on while any checkbox exists in the panel. Passing false waits
            // for all checkboxes to be gone instead.
            layer.WaitUntil( () => isMatched = condition == ( filterContainer.FindElementSafe( By.ClassName( "dpc-checkbox__input" ) ) != null ), TimeSpan.FromSeconds( 5 ) );
            return isMatched;
        }

        public void SelectLabelForGrouping( string label, bool byCheckBox = true )
        {
            // In checkbox mode the label must equal the checkbox id. Otherwise the row is matched
            // by its visible text.
            if ( byCheckBox )
                filterContainer.FindElementSafeWithWait( By.Id( label ) ).Click();
            else
                GetRowContainerByLabel( label ).Click();
        }

        public bool IsCheckBoxDisabledForLabel( string label )
        {
            return filterContainer.FindElementSafeWithWait( By.Id( label ) ).HasAttribute( "disabled" );
        }

        private void DoGroupOrCancel( bool doGroup )
        {
            // With grouping active, clicking the icon opens the action menu instead of leaving the
            // view. The menu must show within 5 seconds.
            MultiSelectIcon.Click();
            var actionMenu = GetActionLayer();
            FrameworkUnitTestAssertion.Assert( actionMenu.IsVisibleWithWait( 5 ), "Fail: Action menu not displayed" );
            actionMenu.ClickOnAction( doGroup ? "Group" : "Cancel" );

        }

        public void RemoveLabelFromGroup( string removingLabel, string fromGroup )
        {
            // The group is found by its own label row. Its members sit in the sibling group block,
            // and the member is matched by exact trimmed text.
            var groupLabelContainer = GetRowContainerByLabel( fromGroup );
            var groupContainer = groupLabelContainer.FindSibling( ".dp-chart-entry-filter-row__group" );
            var labelToRemoveContainer = groupContainer.FindElementsSafe( By.ClassName( "dp-chart-entry-filter-row--grouped" ) ).FirstOrDefault( x => x.Text.Trim().Equals( removingLabel ) );
            FrameworkUnitTestAssertion.AssertNotNull( labelToRemoveContainer, "Fail: Label '" + removingLabel + "' is not found in group '" + fromGroup + "'" );
            labelToRemoveContainer.FindElementSafeWithWait( By.ClassName( "dpc-list-item__remove" ) ).Click();
        }
        
        public void SelectPersonalizationScope( PersonalizationUserScope scope )
        {
            // The scope button opens the same callout action menu that grouping uses.
            ScopeSelectIcon.Click();
            var actionMenu = GetActionLayer();
            FrameworkUnitTestAssertion.Assert( actionMenu.IsVisibleWithWait( 5 ), "Fail: Action menu not displayed" );
            // The AllUsers scope shows as "All Users"; every other scope shows its enum name.
            if( scope == PersonalizationUserScope.AllUsers )
                actionMenu.ClickOnAction( "All Users" );
            else
                actionMenu.ClickOnAction( scope.ToString() );
        }

        public void AssertLabels( string[] expectedlabels )
        {
            string[] labelTexts = new string[0];
            bool isMatched = false;
            // Compares all label row texts in page order, so a reordered list fails. For example,
            // expected {"Won","Lost"} does not match {"Lost","Won"}.
            layer.WaitUntil( () =>
                isMatched = ( labelTexts = labelRows.Select( x => x.Text.Trim() ).ToArray()
                ).SequenceEqual( expectedlabels ), TimeSpan.FromSeconds( 5 ) );
            FrameworkUnitTestAssertion.Assert( isMatched, "Fail Entry labels do not match. Expected : " + string.Join( ", ", expectedlabels ) + ", Actual : " + string.Join( ", ", labelTexts ) );
        }

        public void ToggleLabel( string labelName )
        {
            // Clicks the row's switch; each call flips the label's state.
            var toggle = GetRowContainerByLabel( labelName ).FindElementSafeWithWait( By.ClassName( "dpc-simple-switch" ) );
            toggle.Click();
        }

        public void PickLabelColor( string labelName, string ColorHexVal )
        {
            var colorBtn = GetRowContainerByLabel( labelName ).FindElementSafeWithWait( By.ClassName( "dp-chart-entry-filter-row__color" ) );
            colorBtn.Click();

            // Pick the color via color picker dialog
            var colorPicker = new JaltaTec.UnitTests.Web.PageModels.Dialogs.ColorPickerDialog( layer, "Pick Color" );
            colorPicker.PickColor( ColorHexVal );
            colorPicker.Pick();

            // Passes only if the dialog closes after Pick.
            FrameworkUnitTestAssertion.Assert( colorPicker.IsDialogClosed(), "Fail: 'Pick Color' dialog does not get closed after clicking on 'Pick' button" );
        }

        public void AddLabel( string newLabelName )
        {
            // The add icon makes an empty row with the same label editor that group naming uses.
            // Tabout commits the typed name.
            AddLabelIcon.Click();

            var renameInput = filterContainer.FindElementSafeWithWait( By.ClassName( "dp-chart-entry-filter-row__label-editor" ) );
            FrameworkUnitTestAssertion.AssertNotNull( renameInput, "Fail: Input box for setting new label name is not shown" );

            renameInput.SendKeys( newLabelName );     // set the label name
            layer.Tabout();
        }

        private IWebElement GetAction( ChartEntryRowActions action, string labelName )
        {
            var labelContainer = GetRowContainerByLabel( labelName );
            // The hover comes first so the row's action icons appear before they are searched for.
            labelContainer.Hover();
            switch( action )
            {
                case ChartEntryRowActions.Edit:
                    return labelContainer.FindElementSafe( By.ClassName( "dpc-list-item__edit" ) );

                case ChartEntryRowActions.MoveUp:
                    return labelContainer.FindElementSafe( By.ClassName( "dpc-list-item__up" ) );

                case ChartEntryRowActions.MoveDown:
                    return labelContainer.FindElementSafe( By.ClassName( "dpc-list-item__down" ) );

                // Any action other than Edit, MoveUp or MoveDown falls through to the remove
                // button.
                default:
                    return labelContainer.FindElementSafe( By.ClassName( "dpc-list-item__remove" ) );
            }
        }

        public void ClickOnLabelRowAction( ChartEntryRowActions actions, string labelName )
        {
            var actionElement = GetAction( actions, labelName );
            actionElement.Click();
        }

        public void RenameLabel( string labelName, string newName )
        {
            // The row is captured before editing so that the editor can be searched inside that
            // row.
            var labelRow = GetRowContainerByLabel( labelName );
            var renameAction = GetAction( ChartEntryRowActions.Edit, labelName );
            renameAction.Click();
            var renameInput = labelRow.FindElementSafeWithWait( By.ClassName( "dp-chart-entry-filter-row__label-editor" ) );
            // The old value is cleared so the new name replaces it instead of being appended.
            renameInput.ClearValue();
            renameInput.SendKeys( newName );
            layer.Tabout();
        }
    }
}
