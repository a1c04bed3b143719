/*
 * Maps control and page-part types to the pair of toolbox icons shown for each, one for the normal
 * state and one for hover. A static dictionary is filled once, when the class is first used. It is
 * keyed by each type's namespace-qualified full name, and each value holds two image ids, each
 * built as a directory constant, a pipe and an SVG file name. GetFormControlImageInfo resolves a
 * class name to a type, looks up that type's full name and wraps the two matching ids in new
 * ImageInfo objects of the stored-image kind. Any name that is empty, does not resolve, or has no
 * entry gets the shared fallback pair instead, so every call that completes returns two ImageInfo
 * values.
 */
using Welnotec.Components.Page.Tiles;
using System;
using System.Collections.Generic;
using Welnotec.Components;
using TorveNor.Design.Form.ComponentData;
using TorveNor.Design.Form.ComponentData.Composite;
using TorveNor.Design.Form.ComponentData.Composite.ActionControls;
using TorveNor.Design.Form.ComponentData.Composite.DisplayControls;
using TorveNor.Design.Form.ComponentData.Composite.FileControls;
using TorveNor.Design.Form.ComponentData.Composite.FileControls.Download;
using TorveNor.Design.Form.ComponentData.Composite.ListControls;
using TorveNor.Design.Form.ComponentData.Composite.UserDefinedControls;
using Welnotec.Components.OpenURLComponents;
using Welnotec.Components.Page;
using Welnotec.Components.Page.Activity;
using Welnotec.Components.Page.Charts;
using Welnotec.Components.Page.Components;
using Welnotec.Components.Page.DesignerFolder;
using TorveNor.Design.Form;
using Welnotec.Components.Page.FolderData;
using Welnotec.Components.Page.ImageFolder;
using Welnotec.Components.Page.Logging;
using Welnotec.Components.Page.Matrix;
using Welnotec.Components.Page.Resources;
using Welnotec.Components.Page.ReportViewer;
using Welnotec.Components.Page.ServiceCatalog;
using Welnotec.Components.Page.Tagging;
using Welnotec.Designers.Common;
using Welnotec.Designers.Flows.Executioner;
using Welnotec.Designers.Forms.Containers;
using TorveNor.ServiceLayer.Services.Image;
using Welnotec.Components.Navigation;

namespace TorveNor.Design.Form
{
    /// <summary>
    /// Has no instance members: the constants, the fallback pair and the table are all static, and
    /// the one public method only reads them. The static fields are set up in textual order on
    /// first access. The fallback and the table depend only on the two constants, which are
    /// compile-time values, and not on each other, so reordering those fields does not change any
    /// id.
    /// </summary>
    public class FormToolboxImageInfo
    {
        /// <summary>
        /// Directory part of every form-control image id and of the fallback ids. An id is this
        /// text, then a pipe, then a file name: FORM_CONTROLS_IMAGE_DIRECTORY + "|label.svg" gives
        /// "form control images|label.svg". Because the field is const, its value is compiled into
        /// any code that references it, so changing it needs a rebuild of that code. A change here
        /// also alters every id built from it at once, including the _default pair.
        /// </summary>
        public const string FORM_CONTROLS_IMAGE_DIRECTORY = "form control images";
        /// <summary>
        /// Directory part of page-part image ids, joined to file names with the same pipe
        /// separator. Entries do not split cleanly by kind of type. Some page parts, such as
        /// DocumentViewerSilverPart, RichTextPart, FolderDataTextBoxPart and DiagramTileViewPart,
        /// point to files under FORM_CONTROLS_IMAGE_DIRECTORY. SilverTextBlock uses "page control
        /// images|label.svg", while SilverLabel uses "form control images|label.svg". When copying
        /// an entry, check which constant it uses as well as the file name.
        /// </summary>
        public const string PAGE_CONTROLS_IMAGE_DIRECTORY = "page control images";

        /// <summary>
        /// Fallback icon pair used whenever the table gives no answer; its file names begin with an
        /// underscore ("_default.svg" and "_default-hover.svg"). GetFormControlImageInfo copies its
        /// two strings into new ImageInfo objects on every call and never returns this object
        /// itself. Since the field is private and nothing in the class assigns to it after
        /// initialisation, its values stay as written.
        /// </summary>
        static FormControlImageInfo defaultImageInfo = new FormControlImageInfo
        {
            DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|_default.svg",
            HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|_default-hover.svg",
        };

        /// <summary>
        /// Lookup table from Type.FullName to the icon pair for that type. The keys include the
        /// namespace and are compared with the default ordinal, case-sensitive string comparer, so
        /// a short name such as "SilverButton" on its own would not match; for that reason the
        /// method resolves names to a Type first. The collection initializer calls Add for each
        /// entry, so listing one type twice throws ArgumentException during static setup, and the
        /// first use of the class then fails with TypeInitializationException. Different types may
        /// share a pair, as SilverButton and CompositeActionButton both do with button.svg, because
        /// only the keys need to be unique.
        /// </summary>
        static Dictionary<string, FormControlImageInfo> imagesInfo = new Dictionary<string, FormControlImageInfo>()
        {
            { typeof(SilverButton).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|button.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|button-hover.svg",
                }
            },
            { typeof(CompositeActionButton).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|button.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|button-hover.svg",
                }
            },
            { typeof(SilverCloseFormButton).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|close_button.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|close_button-hover.svg",
                }
            },
            { typeof(SilverDropDownButton).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|drop_down_button.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|drop_down_button-hover.svg",
                }
            },
            { typeof(SilverEventButton).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|event_button.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|event_button-hover.svg",
                }
            },
            { typeof(SilverEventHyperlink).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|event_link.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|event_link-hover.svg",
                }
            },
            { typeof(SilverImageButton).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|image_button.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|image_button-hover.svg",
                }
            },
            { typeof(SilverHyperlinkButton).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|link_button.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|link_button-hover.svg",
                }
            },
            { typeof(SilverLinkList).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|link_list.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|link_list-hover.svg",
                }
            },
            { typeof(SilverButtonOpenURL).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|open_url_button.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|open_url_button-hover.svg",
                }
            },
            { typeof(SilverImageButtonOpenURL).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|open_url_image_button.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|open_url_image_button-hover.svg",
                }
            },
            { typeof(SilverHyperLinkButtonOpenURL).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|open_url_link.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|open_url_link-hover.svg",
                }
            },
            { typeof(SilverLoopBackButton).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|post_back_button.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|post_back_button-hover.svg",
                }
            },
            { typeof(SilverImagePreviousButton).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|previous_button_image.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|previous_button_image-hover.svg",
                }
            },
            { typeof(SilverHyperLinkPreviousButton).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|previous_button_link.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|previous_button_link-hover.svg",
                }
            },
            { typeof(SilverPreviousButton).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|previous_button.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|previous_button-hover.svg",
                }
            },
            { typeof(SilverSubDataFlowLink).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|subdialog_link.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|subdialog_link-hover.svg",
                }
            },
            { typeof(SilverTimerExit).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|timer_form_exit.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|timer_form_exit-hover.svg",
                }
            },
            { typeof(CompositeTimerExit).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|timer_form_exit.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|timer_form_exit-hover.svg",
                }
            },
            { typeof(SilverSubDataFlowImage).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|subdialog_image_button.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|subdialog_image_button-hover.svg",
                }
            },
            { typeof(SilverSubDataFlowButton).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|subdialog_button.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|subdialog_button-hover.svg",
                }
            },
            { typeof(SilverCheckBox).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|checkbox.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|checkbox-hover.svg",
                }
            },
            { typeof(CompositeCheckBox).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|checkbox.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|checkbox-hover.svg",
                }
            },
            { typeof(SilverDynamicDataGrid).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|data_grid.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|data_grid-hover.svg",
                }
            },
            { typeof(SilverDateTimePicker).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|date_time_picker.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|date_time_picker-hover.svg",
                }
            },
            { typeof(CompositeDateTimePicker).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|date_time_picker.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|date_time_picker-hover.svg",
                }
            },
            { typeof(SilverCombo).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|dropdown.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|dropdown-hover.svg",
                }
            },
            { typeof(CompositeComboBox).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|dropdown.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|dropdown-hover.svg",
                }
            },
            { typeof(SilverFileDownload).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|file_download.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|file_download-hover.svg",
                }
            },
            { typeof(CompositeFileDownload).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|file_download.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|file_download-hover.svg",
                }
            },
            { typeof(SilverFileUpload).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|file_upload.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|file_upload-hover.svg",
                }
            },
            { typeof(CompositeFileUpload).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|file_upload.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|file_upload-hover.svg",
                }
            },
            { typeof(SilverLabel).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|label.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|label-hover.svg",
                }
            },
            { typeof(CompositeLabel).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|label.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|label-hover.svg",
                }
            },
            { typeof(CompositeLabelField).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|label.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|label-hover.svg",
                }
            },
            { typeof(SilverTextBox).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|text_box.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|text_box-hover.svg",
                }
            },
            { typeof(CompositeTextField).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|text_box.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|text_box-hover.svg",
                }
            },
            { typeof(SilverTextArea).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|multiline_text_box.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|multiline_text_box-hover.svg",
                }
            },
            { typeof(CompositeTextArea).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|multiline_text_box.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|multiline_text_box-hover.svg",
                }
            },
            { typeof(CompositeDesignDrivenTextArea).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|multiline_text_box.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|multiline_text_box-hover.svg",
                }
            },
            { typeof(AccountAndGroupListControl).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|account_and_group_list.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|account_and_group_list-hover.svg",
                }
            },
            { typeof(SilverFormValidationIssues).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|all_form_validations.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|all_form_validations-hover.svg",
                }
            },
            { typeof(CompositeValidationsDisplay).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|all_form_validations.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|all_form_validations-hover.svg",
                }
            },
            { typeof(SilverAutoCompleteBox).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|auto_complete_search.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|auto_complete_search-hover.svg",
                }
            },
            { typeof(SilverCalendar).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|calendar.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|calendar-hover.svg",
                }
            },
            { typeof(SilverSortableCheckBoxList).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|checkbox_list_sortable.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|checkbox_list_sortable-hover.svg",
                }
            },
            { typeof(SilverCheckBoxList).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|checkbox_list.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|checkbox_list-hover.svg",
                }
            },
            { typeof(CompositeCheckBoxList).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|checkbox_list.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|checkbox_list-hover.svg",
                }
            },
            { typeof(SilverControlValidationIssues).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|control_validation.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|control_validation-hover.svg",
                }
            },
            { typeof(SilverCSVEditor).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|csv_editor.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|csv_editor-hover.svg",
                }
            },
            { typeof(CurrentLogoSilverImage).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|current_logo.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|current_logo-hover.svg",
                }
            },
            { typeof(SilverCurrentTime).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|current_time.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|current_time-hover.svg",
                }
            },
            { typeof(SilverCurrentUser).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|current_user.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|current_user-hover.svg",
                }
            },
            { typeof(SilverDynamicDataGridAddButton).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|data_grid_add_button.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|data_grid_add_button-hover.svg",
                }
            },
            { typeof(SilverAdvancedDataGrid).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|data_grid_advanced.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|data_grid_advanced-hover.svg",
                }
            },
            { typeof(SilverDynamicDataGridRemoveButton).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|data_grid_remove_button.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|data_grid_remove_button-hover.svg",
                }
            },
            { typeof(CompositeDatePicker).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|date_picker.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|date_picker-hover.svg",
                }
            },
            { typeof(CompositeDateTimeField).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|date_time_picker.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|date_time_picker-hover.svg",
                }
            },
            { typeof(SilverDatePicker).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|date_picker.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|date_picker-hover.svg",
                }
            },
            { typeof(SilverDocumentViewer).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|document_viewer.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|document_viewer-hover.svg",
                }
            },
            { typeof(SilverEntityViewer).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|entity_viewer.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|entity_viewer-hover.svg",
                }
            },
            { typeof(SilverFileUploadArea).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|file_upload_area.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|file_upload_area-hover.svg",
                }
            },
            { typeof(CompositeFileUploadArea).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|file_upload_area.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|file_upload_area-hover.svg",
                }
            },
            { typeof(SilverFormSteps).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|form_steps.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|form_steps-hover.svg",
                }
            },
            { typeof(Welnotec.Components.SilverHorizontalFolderTimeline).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|horizontal_timeline.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|horizontal_timeline-hover.svg",
                }
            },
            { typeof(SilverHtmlDisplay).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|html_display.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|html_display-hover.svg",
                }
            },
            { typeof(SilverImagePicker).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|image_picker.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|image_picker-hover.svg",
                }
            },
            { typeof(SilverList).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|list_box.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|list_box-hover.svg",
                }
            },
            { typeof(CompositeListBox).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|list_box.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|list_box-hover.svg",
                }
            },
            { typeof(CompositeList).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|list_box.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|list_box-hover.svg",
                }
            },
            { typeof(SilverAdvancedMaskedTextBox).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|masked_text_box.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|masked_text_box-hover.svg",
                }
            },
            { typeof(MergeEditor).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|merge_editor.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|merge_editor-hover.svg",
                }
            },
            { typeof(SilverMultiSelectDropDown).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|multi_select_dropdown.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|multi_select_dropdown-hover.svg",
                }
            },
            { typeof(CompositeMultiSelectComboBox).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|multi_select_dropdown.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|multi_select_dropdown-hover.svg",
                }
            },
            { typeof(CompositeMultiFileDownload).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|multiple_file_download.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|multiple_file_download-hover.svg",
                }
            },

            { typeof(SilverMultiFileDownload).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|multiple_file_download.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|multiple_file_download-hover.svg",
                }
            },
            { typeof(SilverMultiFileUploadArea).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|multiple_file_upload_area.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|multiple_file_upload_area-hover.svg",
                }
            },
            { typeof(CompositeMultiFileUploadArea).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|multiple_file_upload_area.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|multiple_file_upload_area-hover.svg",
                }
            },
            { typeof(SilverMultiFileUpload).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|multiple_file_upload.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|multiple_file_upload-hover.svg",
                }
            },
            { typeof(CompositeMultiFileUpload).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|multiple_file_upload.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|multiple_file_upload-hover.svg",
                }
            },
            { typeof(SilverNumberBox).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|number_box.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|number_box-hover.svg",
                }
            },
            { typeof(SilverNumberSpinner).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|number_spinner.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|number_spinner-hover.svg",
                }
            },
            { typeof(SilverPasswordBox).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|password_textbox.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|password_textbox-hover.svg",
                }
            },
            { typeof(SilverProgress).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|progress_bar.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|progress_bar-hover.svg",
                }
            },
            { typeof(SilverPropertyGrid).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|property_grid.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|property_grid-hover.svg",
                }
            },
            { typeof(SilverRadioButtonList).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|radio_button_list.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|radio_button_list-hover.svg",
                }
            },
            { typeof(CompositeRadioButtonList).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|radio_button_list.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|radio_button_list-hover.svg",
                }
            },
            { typeof(SilverRichTextBox).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|rich_text_box.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|rich_text_box-hover.svg",
                }
            },
            { typeof(CompositeProgressBar).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|progress_bar.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|progress_bar-hover.svg",
                }
            },

            { typeof(CompositeRichTextBox).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|rich_text_box.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|rich_text_box-hover.svg",
                }
            },
            { typeof(SilverRichTextDisplay).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|rich_text_display.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|rich_text_display-hover.svg",
                }
            },
            { typeof(SilverSlider).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|slider.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|slider-hover.svg",
                }
            },
            { typeof(SilverCompactTag).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|tags_editor.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|tags_editor-hover.svg",
                }
            },
            { typeof(SilverTimePicker).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|time_picker.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|time_picker-hover.svg",
                }
            },
            { typeof(CompositeTimePicker).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|time_picker.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|time_picker-hover.svg",
                }
            },
            { typeof(SilverToggleButton).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|toggle_button.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|toggle_button-hover.svg",
                }
            },
            { typeof(SilverTreeEditor).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|tree_view.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|tree_view-hover.svg",
                }
            },
            { typeof(SilverTimeline).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|vertical_timeline.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|vertical_timeline-hover.svg",
                }
            },
            { typeof(SilverVideo).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|video.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|video-hover.svg",
                }
            },
            { typeof(CompositeVideo).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|video.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|video-hover.svg",
                }
            },
            { typeof(SilverWizardNextButton).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|wizard_next_button.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|wizard_next_button-hover.svg",
                }
            },
            { typeof(SilverWizardPreviousButton).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|wizard_previous_button.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|wizard_previous_button-hover.svg",
                }
            },
            { typeof(SilverWizardPropertyGrid).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|wizard_property_grid.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|wizard_property_grid-hover.svg",
                }
            },
            { typeof(SilverImage).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|image.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|image-hover.svg",
                }
            },
            { typeof(CompositeImage).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|image.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|image-hover.svg",
                }
            },
            { typeof(SilverCaptureImagePanel).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|captuire_image_panel.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|captuire_image_panel-hover.svg",
                }
            },
            { typeof(SilverImageGallery).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|image_gallery.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|image_gallery-hover.svg",
                }
            },
            { typeof(SignaturePad).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|signature_pad.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|signature_pad-hover.svg",
                }
            },
            { typeof(CompositeSignaturePad).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|signature_pad.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|signature_pad-hover.svg",
                }
            },
            { typeof(SilverCanvas).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|canvas.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|canvas-hover.svg",
                }
            },
            { typeof(SilverGrid).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|grid.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|grid-hover.svg",
                }
            },
            { typeof(GridLayout).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|grid.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|grid-hover.svg",
                }
            },
            { typeof(SilverPartContainer).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|header_container.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|header_container-hover.svg",
                }
            },
            { typeof(SilverSplitPanelHorizontal).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|horizontal_split.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|horizontal_split-hover.svg",
                }
            },
            { typeof(SilverHorizontalStack).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|horizontal_stack.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|horizontal_stack-hover.svg",
                }
            },
            { typeof(ResponsiveContainer).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|responsive_grid.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|responsive_grid-hover.svg",
                }
            },
            { typeof(SilverScrollBox).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|scroll_panel.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|scroll_panel-hover.svg",
                }
            },
            { typeof(SilverTabContainer).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|tabs.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|tabs-hover.svg",
                }
            },
            { typeof(SideMenuContainer).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|tabs.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|tabs-hover.svg",
                }
            },
            { typeof(SilverSplitPanelVertical).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|vertical_split.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|vertical_split-hover.svg",
                }
            },
            { typeof(SilverVerticalStack).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|vertical_stack.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|vertical_stack-hover.svg",
                }
            },
            { typeof(ResponsiveVerticalStack).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|vertical_stack.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|vertical_stack-hover.svg",
                }
            },
            { typeof(DataRepeaterAddButton).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|data_repeater_add_button.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|data_repeater_add_button-hover.svg",
                }
            },
            { typeof(DataRepeaterRemoveButton).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|data_repeater_remove_button.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|data_repeater_remove_button-hover.svg",
                }
            },
            { typeof(DataRepeater).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|data_repeater.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|data_repeater-hover.svg",
                }
            },
            { typeof(CompositeDataRepeater).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|data_repeater.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|data_repeater-hover.svg",
                }
            },
            { typeof(UserControlListContainer).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|mixed_type_data_repeater.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|mixed_type_data_repeater-hover.svg",
                }
            },
            { typeof(UserDefined).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|user_defined_data_repeater.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|user_defined_data_repeater-hover.svg",
                }
            },
            { typeof(AddCommentPart).FullName, new FormControlImageInfo()
                {
                    DefaultImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|add_comment.svg",
                    HoveredImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|add_comment-hover.svg",
                }
            },
            { typeof(AddDocumentPart).FullName, new FormControlImageInfo()
                {
                    DefaultImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|add_document.svg",
                    HoveredImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|add_document-hover.svg",
                }
            },
            { typeof(AppStorePart).FullName, new FormControlImageInfo()
                {
                    DefaultImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|app_store.svg",
                    HoveredImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|app_store-hover.svg",
                }
            },
            { typeof(FeaturesPart).FullName, new FormControlImageInfo()
                {
                    DefaultImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|app_store.svg",
                    HoveredImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|app_store-hover.svg",
                }
            },
            { typeof(AssignmentsSilverPart).FullName, new FormControlImageInfo()
                {
                    DefaultImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|assignments_view.svg",
                    HoveredImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|assignments_view-hover.svg",
                }
            },
            { typeof(ClientLogViewerPart).FullName, new FormControlImageInfo()
                {
                    DefaultImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|client_log_viewer.svg",
                    HoveredImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|client_log_viewer-hover.svg",
                }
            },
            { typeof(FolderDataTextBlock).FullName, new FormControlImageInfo()
                {
                    DefaultImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|data_label.svg",
                    HoveredImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|data_label-hover.svg",
                }
            },
            { typeof(DateRangeFilterPart).FullName, new FormControlImageInfo()
                {
                    DefaultImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|date_range_filter.svg",
                    HoveredImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|date_range_filter-hover.svg",
                }
            },
            { typeof(DesignerFolderFilterPart).FullName, new FormControlImageInfo()
                {
                    DefaultImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|designer_folder_filter.svg",
                    HoveredImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|designer_folder_filter-hover.svg",
                }
            },
            { typeof(DesignerFolderViewer).FullName, new FormControlImageInfo()
                {
                    DefaultImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|designer_folder_viewer.svg",
                    HoveredImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|designer_folder_viewer-hover.svg",
                }
            },
            { typeof(DisplayHtmlSilverPart).FullName, new FormControlImageInfo()
                {
                    DefaultImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|display_html.svg",
                    HoveredImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|display_html-hover.svg",
                }
            },
            { typeof(DocumentViewerSilverPart).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|document_viewer.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|document_viewer-hover.svg",
                }
            },
            { typeof(FolderTimelineSilverPart).FullName, new FormControlImageInfo()
                {
                    DefaultImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|folder_activity_panel.svg",
                    HoveredImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|folder_activity_panel-hover.svg",
                }
            },
            { typeof(FolderHeaderDataPart).FullName, new FormControlImageInfo()
                {
                    DefaultImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|folder_header_data.svg",
                    HoveredImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|folder_header_data-hover.svg",
                }
            },
            { typeof(FolderTimelineGaugePart).FullName, new FormControlImageInfo()
                {
                    DefaultImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|folder_timeline_gauge.svg",
                    HoveredImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|folder_timeline_gauge-hover.svg",
                }
            },
            { typeof(FolderViewer).FullName, new FormControlImageInfo()
                {
                    DefaultImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|folder_viewer.svg",
                    HoveredImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|folder_viewer-hover.svg",
                }
            },
            { typeof(GoogleMapSearch).FullName, new FormControlImageInfo()
                {
                    DefaultImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|google_map_search.svg",
                    HoveredImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|google_map_search-hover.svg",
                }
            },
            { typeof(GoogleSearch).FullName, new FormControlImageInfo()
                {
                    DefaultImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|google_search.svg",
                    HoveredImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|google_search-hover.svg",
                }
            },
            { typeof(ImageViewerSilverPart).FullName, new FormControlImageInfo()
                {
                    DefaultImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|image_viewer.svg",
                    HoveredImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|image_viewer-hover.svg",
                }
            },
            { typeof(PropertyGridEditorSilverPart).FullName, new FormControlImageInfo()
                {
                    DefaultImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|property_grid_editor.svg",
                    HoveredImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|property_grid_editor-hover.svg",
                }
            },
            { typeof(ResourcesViewer).FullName, new FormControlImageInfo()
                {
                    DefaultImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|resources_view.svg",
                    HoveredImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|resources_view-hover.svg",
                }
            },
            { typeof(FolderDataRichTextBoxPart).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|rich_text_box.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|rich_text_box-hover.svg",
                }
            },
            { typeof(RichTextPart).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|rich_text_display.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|rich_text_display-hover.svg",
                }
            },
            { typeof(FolderDataSaveButtonPart).FullName, new FormControlImageInfo()
                {
                    DefaultImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|save_button.svg",
                    HoveredImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|save_button-hover.svg",
                }
            },
            { typeof(ScratchPadPart).FullName, new FormControlImageInfo()
                {
                    DefaultImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|scratch_pad.svg",
                    HoveredImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|scratch_pad-hover.svg",
                }
            },
            { typeof(ServiceCatalogPart).FullName, new FormControlImageInfo()
                {
                    DefaultImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|service_catalog.svg",
                    HoveredImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|service_catalog-hover.svg",
                }
            },
            { typeof(FolderDataStateLine).FullName, new FormControlImageInfo()
                {
                    DefaultImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|state_timeline.svg",
                    HoveredImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|state_timeline-hover.svg",
                }
            },
            { typeof(SystemInformationPart).FullName, new FormControlImageInfo()
                {
                    DefaultImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|system_information.svg",
                    HoveredImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|system_information-hover.svg",
                }
            },
            { typeof(TagBrowser).FullName, new FormControlImageInfo()
                {
                    DefaultImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|tag_browser.svg",
                    HoveredImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|tag_browser-hover.svg",
                }
            },
            { typeof(CompactTagsPart).FullName, new FormControlImageInfo()
                {
                    DefaultImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|tags_view.svg",
                    HoveredImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|tags_view-hover.svg",
                }
            },
            { typeof(FolderDataTextBoxPart).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|text_box.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|text_box-hover.svg",
                }
            },
            { typeof(CaseEditorPart).FullName, new FormControlImageInfo()
                {
                    DefaultImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|case_editor.svg",
                    HoveredImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|case_editor-hover.svg",
                }
            },
            { typeof(FlowRunSilverPart).FullName, new FormControlImageInfo()
                {
                    DefaultImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|flow_run_part.svg",
                    HoveredImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|flow_run_part-hover.svg",
                }
            },
            { typeof(RunAssignmentsSilverPart).FullName, new FormControlImageInfo()
                {
                    DefaultImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|run_assignments.svg",
                    HoveredImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|run_assignments-hover.svg",
                }
            },
            { typeof(ViewFlowButtonPart).FullName, new FormControlImageInfo()
                {
                    DefaultImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|view_flow.svg",
                    HoveredImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|view_flow-hover.svg",
                }
            },
            { typeof(IncrementalSearchPart).FullName, new FormControlImageInfo()
                {
                    DefaultImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|incremental_search.svg",
                    HoveredImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|incremental_search-hover.svg",
                }
            },
            { typeof(NavigateToFolder).FullName, new FormControlImageInfo()
                {
                    DefaultImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|navigate_to_folder.svg",
                    HoveredImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|navigate_to_folder-hover.svg",
                }
            },
            { typeof(NavigateToParentFolder).FullName, new FormControlImageInfo()
                {
                    DefaultImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|navigate_to_parent_folder.svg",
                    HoveredImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|navigate_to_parent_folder-hover.svg",
                }
            },
            { typeof(NavigateToParentProcessPart).FullName, new FormControlImageInfo()
                {
                    DefaultImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|navigate_to_parent_process.svg",
                    HoveredImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|navigate_to_parent_process-hover.svg",
                }
            },
            { typeof(NavigationTreeFormControl).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|navigation_tree.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|navigation_tree-hover.svg",
                }
            },
            { typeof(OpenURL).FullName, new FormControlImageInfo()
                {
                    DefaultImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|open_url.svg",
                    HoveredImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|open_url-hover.svg",
                }
            },
            { typeof(RefreshPagePart).FullName, new FormControlImageInfo()
                {
                    DefaultImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|refresh_page.svg",
                    HoveredImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|refresh_page-hover.svg",
                }
            },
            { typeof(RunFlow).FullName, new FormControlImageInfo()
                {
                    DefaultImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|run_flow.svg",
                    HoveredImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|run_flow-hover.svg",
                }
            },
            { typeof(DiagramTileViewPart).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|diagram_tile.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|diagram_tile-hover.svg",
                }
            },
            { typeof(FormTilePart).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|tiles_default.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|tiles_default-hover.svg",
                }
            },
            { typeof(TilePart).FullName, new FormControlImageInfo()
                {
                    DefaultImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|simple_tile.svg",
                    HoveredImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|simple_tile-hover.svg",
                }
            },
            { typeof(TilePagePart).FullName, new FormControlImageInfo()
                {
                    DefaultImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|simple_tile.svg",
                    HoveredImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|simple_tile-hover.svg",
                }
            },
            { typeof(TilesPart).FullName, new FormControlImageInfo()
                {
                    DefaultImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|simple_tiles.svg",
                    HoveredImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|simple_tiles-hover.svg",
                }
            },
            { typeof(TilesPagePart).FullName, new FormControlImageInfo()
                {
                    DefaultImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|simple_tiles.svg",
                    HoveredImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|simple_tiles-hover.svg",
                }
            },
            { typeof(SilverCurrencyBox).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|currency_box.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|currency_box-hover.svg",
                }
            },
            { typeof(ColorPickerControl).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|color_picker.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|color_picker-hover.svg",
                }
            },
            { typeof(CompactMergeEditor).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|compact_merge_editor.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|compact_merge_editor-hover.svg",
                }
            },
            { typeof(CopyTextButton).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|copy_text_button.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|copy_text_button-hover.svg",
                }
            },
            { typeof(CopyTextImageButton).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|copy_text_image_button.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|copy_text_image_button-hover.svg",
                }
            },
            { typeof(CopyTextLink).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|copy_text_link.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|copy_text_link-hover.svg",
                }
            },
            { typeof(EventImageButton).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|event_image.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|event_image-hover.svg",
                }
            },
            { typeof(SilverLatitudeAndLongitude).FullName, new FormControlImageInfo()
                {
                    DefaultImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|latitude_and_Longitude.svg",
                    HoveredImage = FORM_CONTROLS_IMAGE_DIRECTORY + "|latitude_and_Longitude-hover.svg",
                }
            },
            { typeof(BarsChartPart).FullName, new FormControlImageInfo()
                {
                    DefaultImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|bars.svg",
                    HoveredImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|bars-hover.svg",
                }
            },
            { typeof(BubblesChartPart).FullName, new FormControlImageInfo()
                {
                    DefaultImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|bubbles.svg",
                    HoveredImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|bubbles-hover.svg",
                }
            },
            { typeof(ChartLegendPart).FullName, new FormControlImageInfo()
                {
                    DefaultImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|chart_legend.svg",
                    HoveredImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|chart_legend-hover.svg",
                }
            },
            { typeof(ColumnsChartPart).FullName, new FormControlImageInfo()
                {
                    DefaultImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|columns.svg",
                    HoveredImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|columns-hover.svg",
                }
            },
            { typeof(DotsChartPart).FullName, new FormControlImageInfo()
                {
                    DefaultImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|dots.svg",
                    HoveredImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|dots-hover.svg",
                }
            },
            { typeof(SilverTextBlock).FullName, new FormControlImageInfo()
                {
                    DefaultImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|label.svg",
                    HoveredImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|label-hover.svg",
                }
            },
            { typeof(LinesChartPart).FullName, new FormControlImageInfo()
                {
                    DefaultImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|lines.svg",
                    HoveredImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|lines-hover.svg",
                }
            },
            { typeof(MatrixPart).FullName, new FormControlImageInfo()
                {
                    DefaultImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|matrix.svg",
                    HoveredImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|matrix-hover.svg",
                }
            },
            { typeof(MixedBarsChartPart).FullName, new FormControlImageInfo()
                {
                    DefaultImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|mixed_bars.svg",
                    HoveredImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|mixed_bars-hover.svg",
                }
            },
            { typeof(NavigationTreePart).FullName, new FormControlImageInfo()
                {
                    DefaultImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|navigation_tree.svg",
                    HoveredImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|navigation_tree-hover.svg",
                }
            },
            { typeof(ReportViewActionBar).FullName, new FormControlImageInfo()
                {
                    DefaultImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|report_actions_bar.svg",
                    HoveredImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|report_actions_bar-hover.svg",
                }
            },
            { typeof(ReportViewerPart).FullName, new FormControlImageInfo()
                {
                    DefaultImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|report_viewer.svg",
                    HoveredImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|report_viewer-hover.svg",
                }
            },
            { typeof(BlurbReportViewer).FullName, new FormControlImageInfo()
                {
                    DefaultImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|rich_text_report_viewer.svg",
                    HoveredImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|rich_text_report_viewer-hover.svg",
                }
            },
            { typeof(RingChartPart).FullName, new FormControlImageInfo()
                {
                    DefaultImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|rings.svg",
                    HoveredImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|rings-hover.svg",
                }
            },
            { typeof(SimpleBarsChartPart).FullName, new FormControlImageInfo()
                {
                    DefaultImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|simple_bars.svg",
                    HoveredImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|simple_bars-hover.svg",
                }
            },
            { typeof(TextOutputReportViewer).FullName, new FormControlImageInfo()
                {
                    DefaultImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|text_report_viewer.svg",
                    HoveredImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|text_report_viewer-hover.svg",
                }
            },
            { typeof(PieChartPart).FullName, new FormControlImageInfo()
                {
                    DefaultImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|pie_chart.svg",
                    HoveredImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|pie_chart-hover.svg",
                }
            },
            { typeof(StackedBarsChartPart).FullName, new FormControlImageInfo()
                {
                    DefaultImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|stacked_bars.svg",
                    HoveredImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|stacked_bars-hover.svg",
                }
            },
            { typeof(AreasChartPart).FullName, new FormControlImageInfo()
                {
                    DefaultImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|areas.svg",
                    HoveredImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|areas-hover.svg",
                }
            },
            { typeof(EntityScrollerPart).FullName, new FormControlImageInfo()
                {
                    DefaultImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|entity_scroller.svg",
                    HoveredImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|entity_scroller-hover.svg",
                }
            },
            { typeof(ActionsBar).FullName, new FormControlImageInfo()
                {
                    DefaultImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|actions_bar.svg",
                    HoveredImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|actions_bar-hover.svg",
                }
            },
            { typeof(FolderActions).FullName, new FormControlImageInfo()
                {
                    DefaultImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|folder_actions.svg",
                    HoveredImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|folder_actions-hover.svg",
                }
            },
            { typeof(FolderActionsBarPart).FullName, new FormControlImageInfo()
                {
                    DefaultImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|folder_actions_bar.svg",
                    HoveredImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|folder_actions_bar-hover.svg",
                }
            },
            { typeof(HorizontalFolderTimelineSilverPart).FullName, new FormControlImageInfo()
                {
                    DefaultImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|folder_horitontal_timeline.svg",
                    HoveredImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|folder_horitontal_timeline-hover.svg",
                }
            },
            { typeof(FoldersBar).FullName, new FormControlImageInfo()
                {
                    DefaultImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|folders_bar.svg",
                    HoveredImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|folders_bar-hover.svg",
                }
            },
            { typeof(DynamicImage).FullName, new FormControlImageInfo()
                {
                    DefaultImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|image_folder_data.svg",
                    HoveredImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|image_folder_data-hover.svg",
                }
            },
            { typeof(ImageFolderViewer).FullName, new FormControlImageInfo()
                {
                    DefaultImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|image_folder_viewer.svg",
                    HoveredImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|image_folder_viewer-hover.svg",
                }
            },
            { typeof(OpenChildTabButtonPart).FullName, new FormControlImageInfo()
                {
                    DefaultImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|open_child_tab_button.svg",
                    HoveredImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|open_child_tab_button-hover.svg",
                }
            },
            { typeof(PageViewerPart).FullName, new FormControlImageInfo()
                {
                    DefaultImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|page_data_viewer.svg",
                    HoveredImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|page_data_viewer-hover.svg",
                }
            },
            { typeof(RuntimeCasePart).FullName, new FormControlImageInfo()
                {
                    DefaultImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|runtime_case.svg",
                    HoveredImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|runtime_case-hover.svg",
                }
            },
            { typeof(FolderDataStateSilverPart).FullName, new FormControlImageInfo()
                {
                    DefaultImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|state_label.svg",
                    HoveredImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|state_label-hover.svg",
                }
            },
            { typeof(BulletsChartPart).FullName, new FormControlImageInfo()
                {
                    DefaultImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|bullets.svg",
                    HoveredImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|bullets-hover.svg",
                }
            },
            { typeof(WinLooseBarsChartPart).FullName, new FormControlImageInfo()
                {
                    DefaultImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|win_loss_bars.svg",
                    HoveredImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|win_loss_bars-hover.svg",
                }
            },
            { typeof(ImagePart).FullName, new FormControlImageInfo()
                {
                    DefaultImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|image_folder_viewer.svg",
                    HoveredImage = PAGE_CONTROLS_IMAGE_DIRECTORY + "|image_folder_viewer-hover.svg",
                }
            },

        };

        /// <summary>
        /// Returns the normal and hover icons for the class named by className, as two ImageInfo
        /// values whose ImageType is StoredImage. It starts from the fallback pair and replaces
        /// both halves only when three checks pass in order: className is non-empty, it resolves to
        /// a Type, and that type's full name is a key in imagesInfo. Both halves therefore always
        /// come from one source. For example, a name that resolves to SilverCheckBox yields "form
        /// control images|checkbox.svg" and "form control images|checkbox-hover.svg", while an
        /// unknown name yields the two _default ids. The method catches no exceptions, so anything
        /// thrown while resolving the type reaches the caller.
        /// </summary>
        public static (ImageInfo defaultImage, ImageInfo hoveredImage) GetFormControlImageInfo(string className)

        {
            // Built before any check so that every branch that skips the replacement still reaches
            // the return with a usable default, for example an ImageId of "form control
            // images|_default.svg". A new instance is created on each call, so a caller that
            // changes the object it receives does not affect what later calls return.
            ImageInfo defaultImageInfoInstance = new ImageInfo()
            {
                ImageType = ImageInfoType.StoredImage,
                ImageId = defaultImageInfo.DefaultImage
            };
            // Hover counterpart of the fallback, built the same way from
            // defaultImageInfo.HoveredImage, giving "form control images|_default-hover.svg". It
            // is only ever replaced in the same block as the default instance, so the returned
            // pair never mixes a table id with a fallback id.
            ImageInfo hoveredImageInfoInstance = new ImageInfo()
            {
                ImageType = ImageInfoType.StoredImage,
                ImageId = defaultImageInfo.HoveredImage
            };

            // Null and empty names skip type resolution and return the fallback pair.
            // string.IsNullOrEmpty does not treat whitespace-only text as empty, so a name such as
            // " " is still passed on to the type lookup, and its result decides the outcome.
            if (!string.IsNullOrEmpty(className))
            {
                // The table lookup below uses resolvedType.FullName, not the caller's text.
                // Whatever forms of name FindTypeByFullName accepts, the key compared against
                // imagesInfo is always the canonical namespace-qualified name, the same string
                // typeof(...).FullName produced when the table was built.
                Type resolvedType = Utilities.TypeUtilities.FindTypeByFullName(className, true);
                // A null result means the name did not resolve to a type. The method then keeps
                // the fallback pair instead of failing, so an unknown or misspelled control name
                // still produces the two _default image ids.
                if (resolvedType != null)
                {
                    // Matching is exact: a type whose own full name is not in the table gets the
                    // fallback pair, even when it derives from a listed type, because base types
                    // are never consulted. To give a new subclass its own icon, add its type as a
                    // separate entry. To make it share an existing image, add an entry that
                    // repeats the same pair of file names.
                    string fullName = resolvedType.FullName;
                    // Checked first so that a resolved type with no entry leaves the fallback pair
                    // in place. Without this check, the dictionary indexer used below would throw
                    // KeyNotFoundException for such a type.
                    if (imagesInfo.ContainsKey(fullName))
                    {
                        // Replaces the fallback default with the mapped id. For
                        // CompositeLabelField the ImageId becomes "form control images|label.svg",
                        // the same id that SilverLabel and CompositeLabel receive, because those
                        // three entries hold identical strings.
                        defaultImageInfoInstance = new ImageInfo()
                        {
                            ImageType = ImageInfoType.StoredImage,
                            ImageId = imagesInfo[fullName].DefaultImage
                        };
                        // Takes the hover id from the same dictionary entry; for
                        // CompositeLabelField that is "form control images|label-hover.svg". The
                        // two replacements sit in one block, so either both ids come from the
                        // table or neither does.
                        hoveredImageInfoInstance = new ImageInfo()
                        {
                            ImageType = ImageInfoType.StoredImage,
                            ImageId = imagesInfo[fullName].HoveredImage
                        };
                    }
                }
            }

            // Returns a value tuple whose element names, defaultImage and hoveredImage, come from
            // the method signature, so callers can deconstruct it or read the named elements. Both
            // elements are always set, because each was assigned a fallback instance before any
            // condition was tested.
            return (defaultImageInfoInstance, hoveredImageInfoInstance);
        }
    }
}
