/*
 * Implements a clickable control that toggles between collapsed and expanded, driving its
 * template's visual states. Mouse handlers on the template's Root element track hover and pressed
 * flags. UpdateVisualStates maps those flags and the collapsed flag to one state in the "State"
 * group and one in the "Mouse" group. A press captures the mouse so the release is seen even off
 * the control, and a release inside the control's bounds toggles it. Expand and Collapse update
 * the visuals and then raise Expanded or Collapsed, but only when the state actually changes.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace NorbeTix.UI.Controls.Timber
{
[TemplatePart(Name = "Root", Type = typeof(FrameworkElement))]
[TemplateVisualState(GroupName = "Mouse", Name = "Hover")]
[TemplateVisualState(GroupName = "State", Name = "Collapsed")]
[TemplateVisualState(GroupName = "Mouse", Name = "Normal")]
[TemplateVisualState(GroupName = "State", Name = "Expanded")]
[TemplateVisualState(GroupName = "Mouse", Name = "PressedOver")]
[TemplateVisualState(GroupName = "Mouse", Name = "PressedOutside")]
public sealed class SilverCollapser : Control
{
    #region Constructors

    public SilverCollapser()
    {
        this.mouseHovering = false;
        this.mousePressed = false;
        // A new control starts collapsed, so IsExpanded reads false until it is expanded.
        this.collapsed = true;
    }

    #endregion

    #region Overrides

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();

        FrameworkElement newRoot = this.GetTemplateChild("Root") as FrameworkElement;

        // When Root is unchanged, the method returns before the remembered state names are reset,
        // so no states are pushed again.
        if (newRoot == this.root)
            return;

        if (root != null)
        {
            root.MouseEnter   -= this.OnRootMouseEnter;
            root.MouseLeave   -= this.OnRootMouseLeave;
            root.MouseLeftButtonDown -= this.OnRootMouseLeftButtonDown;
            root.MouseLeftButtonUp   -= this.OnRootMouseLeftButtonUp;
            root.MouseMove -= OnRootMouseMove;
        }

        this.root = newRoot;

        if (root != null)
        {
            root.MouseEnter   += this.OnRootMouseEnter;
            root.MouseLeave   += this.OnRootMouseLeave;
            root.MouseLeftButtonDown += this.OnRootMouseLeftButtonDown;
            root.MouseLeftButtonUp   += this.OnRootMouseLeftButtonUp;
            root.MouseMove += OnRootMouseMove;
        }

        // Clearing the remembered names makes UpdateVisualStates call GoToState for both groups on
        // the new template.
        this.lastMouseVisual =
        this.lastStateVisual = string.Empty;

        this.UpdateVisualStates();
    }

    private void OnRootMouseEnter(object sender, MouseEventArgs e)
    {
        this.mouseHovering = true;
        this.UpdateVisualStates();
    }

    private void OnRootMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        this.mousePressed = true;
        this.UpdateVisualStates();
        // Capturing on Root keeps move and release events arriving while the pointer is outside,
        // which the move and button-up handlers rely on.
        this.root.CaptureMouse();
    }

    private void OnRootMouseMove(object sender, MouseEventArgs e)
    {
        Point position = e.GetPosition(this);
        // Hover is a bounds test against the control's own size. While the mouse is captured, the
        // Mouse group switches between PressedOver and PressedOutside as the pointer crosses the
        // edge.
        bool inControl = new Rect(0, 0, this.ActualWidth, this.ActualHeight).Contains(position);

        this.mouseHovering = inControl;
        this.UpdateVisualStates();

    }
    private void OnRootMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        this.mousePressed = false;
        this.root.ReleaseMouseCapture();


        Point position = e.GetPosition(this);
        bool inControl = new Rect(0,0,this.ActualWidth,this.ActualHeight).Contains(position);

        this.mouseHovering = inControl;

        // Toggle reaches UpdateVisualStates through Expand or Collapse, so only the
        // outside-release path calls it directly.
        if (inControl)
        {
            this.Toggle();
        }
        else this.UpdateVisualStates();
    }

    private void OnRootMouseLeave(object sender, MouseEventArgs e)
    {
        // While the button is pressed, the hover flag is left to the bounds test in
        // OnRootMouseMove.
        if (this.mousePressed)
            return;

        this.mouseHovering = false;

        this.UpdateVisualStates();
    }

    #endregion

    #region Implementation

    private void UpdateVisualStates()
    {
        string mouseVisual;

        // Example: pressed with the pointer outside gives "PressedOutside"; not pressed and
        // hovering gives "Hover".
        if (this.mousePressed)  mouseVisual = this.mouseHovering ? "PressedOver" : "PressedOutside";
        else                    mouseVisual = this.mouseHovering ? "Hover"       : "Normal";


        string stateVisual = this.collapsed ? "Collapsed" : "Expanded";


        // GoToState is called only when a group's state name changes, and the State group is set
        // before the Mouse group.
        if (!string.Equals(stateVisual, this.lastStateVisual))
        {
            this.lastStateVisual = stateVisual;
            VisualStateManager.GoToState(this, this.lastStateVisual, true);
        }


        if (!string.Equals(mouseVisual, this.lastMouseVisual))
        {
            this.lastMouseVisual = mouseVisual;
            VisualStateManager.GoToState(this, this.lastMouseVisual, true);
        }
    }

    private void Toggle()
    {
        if (this.collapsed) this.Expand();
        else this.Collapse();
    }

    #endregion

    #region Properties

    /// <summary>
    /// A plain CLR property with no change notification. Setting it to the current value does
    /// nothing, because Expand and Collapse return early in that case.
    /// </summary>
    public bool IsExpanded
    {
        get
        {
            return !this.collapsed;
        }
        set
        {
            if (value) 
                this.Expand();
            else
                this.Collapse();
        }
    }

    #endregion

    #region Methods

    public void Expand()
    {
        if (!this.collapsed)
            return;

        this.collapsed = false;
        this.UpdateVisualStates();

        // Raised after the visual update, so handlers already see the new IsExpanded value.
        if (this.Expanded != null)
            this.Expanded(this, EventArgs.Empty);
    }

    public void Collapse()
    {
        if (this.collapsed)
            return;

        this.collapsed = true;
        this.UpdateVisualStates();

        if (this.Collapsed != null)
            this.Collapsed(this, EventArgs.Empty);
    }

    #endregion

    #region Events

    public event EventHandler Collapsed;

    public event EventHandler Expanded;

    #endregion

    #region Fields

    private FrameworkElement root;
    private bool mouseHovering;
    private bool mousePressed;
    private bool collapsed;
    private string lastMouseVisual;
    private string lastStateVisual;

    #endregion
}
}
