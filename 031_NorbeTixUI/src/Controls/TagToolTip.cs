/*
 * Implements a templated content control that shows a tag's name and tooltip text, with edit and
 * delete actions. The constructor stores both strings and assigns the "TagToolTip" style key
 * through ThemeManager. OnApplyTemplate finds the two action buttons in the applied template and
 * routes their clicks to the NoteEdited and NoteDeleted events. The connector properties raise
 * PropertyChanged so template bindings can show a connector above or below the content and set its
 * direction. TagToolTipLayer sets these properties while it positions the tooltip.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.Layers;
using NorbeTix.UI.Themes;

namespace NorbeTix.UI.Controls
{
    [TemplatePart(Name = "hyperlinkEditAction", Type = typeof(Button))]
    [TemplatePart(Name = "hyperlinkDeleteAction", Type = typeof(Button))]
    [TemplatePart(Name = "actionsPanel", Type = typeof(StackPanel))]
    [TemplatePart(Name = "panelTransform", Type = typeof(TranslateTransform))]
    public class TagToolTip : ContentControl, INotifyPropertyChanged
    {
        // Fields
        Button editButton;
        Button deleteButton;
        private FlowDirection connectorDirection;

        #region Events 

        /// <summary>
        /// Raised with no arguments when the template's delete button is clicked; nothing is raised
        /// if no handler is attached.
        /// </summary>
        public event Action NoteDeleted;

        public event Action NoteEdited;

        #endregion

        #region Properties
        public TagToolTip(string tagName, string toolTip)
        {
            TagName = tagName;
            ToolTip = toolTip;

            ThemeManager.SetStyleKey(this, "TagToolTip");
        }

        private string tagName;
        /// <summary>
        /// A plain field-backed property that raises no PropertyChanged, so a change made after the
        /// template is bound is not reported; ToolTip behaves the same way.
        /// </summary>
        public string TagName
        {
            get
            {
                return this.tagName;

            }
            set
            {
                tagName = value;
            }
        }

        private string toolTip;
        public string ToolTip
        {
            get
            {
                return toolTip;
            }
            set
            {
                toolTip = value;
            }
        }

        /// <summary>
        /// Starts true, so a new tooltip shows the top connector and hides the bottom one until
        /// TagToolTipLayer picks a placement.
        /// </summary>
        private bool showTopConnector = true;
        public bool ShowTopConnector
        {
            get
            {
                return this.showTopConnector;
            }
            set
            {
                this.showTopConnector = value;
                this.OnPropertyChanged("ShowTopConnector");
            }
        }

        private bool showBottomConnector;
        public bool ShowBottomConnector
        {
            get
            {
                return this.showBottomConnector;
            }
            set
            {
                this.showBottomConnector = value;
                this.OnPropertyChanged("ShowBottomConnector");
            }
        }

        /// <summary>
        /// Defaults to LeftToRight, the enum's zero value, until a right-aligned placement sets
        /// RightToLeft.
        /// </summary>
        public FlowDirection ConnectorDirection
        {
            get
            {
                return this.connectorDirection;
            }
            set
            {
                this.connectorDirection = value;
                this.OnPropertyChanged("ConnectorDirection");
            }
        }

        #endregion


        #region Public Methods

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            Button editButtonElement = this.GetTemplateChild("hyperlinkEditAction") as Button;
            // Comparing first means reapplying the same template keeps a single subscription. When
            // a new button replaces the old one, the old handler is removed first, so clicks are
            // never handled twice. A template without this part leaves the field null.
            if (editButton != editButtonElement)
            {
                if (editButton != null)
                    editButton.Click -= editButton_Click;

                editButton = editButtonElement;

                if (editButton != null)
                    editButton.Click += editButton_Click;
            }

            Button elem = this.GetTemplateChild("hyperlinkDeleteAction") as Button;
            if (deleteButton != elem)
            {
                if (deleteButton != null)
                    deleteButton.Click -= deleteButton_Click;

                deleteButton = elem;

                if (deleteButton != null)
                    deleteButton.Click += deleteButton_Click;
            }
        }

        #endregion

        #region Event Handlers

        private void deleteButton_Click(object sender, RoutedEventArgs e)
        {
            if (NoteDeleted != null)
                NoteDeleted();
        }

        private void editButton_Click(object sender, RoutedEventArgs e)
        {
            if (NoteEdited != null)
                NoteEdited();
        }

        #endregion

        #region Property Changed
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Every connector setter notifies through here, even when the assigned value equals the
        /// current one.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }

}
