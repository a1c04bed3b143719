/*
 * Positions adorner children over other elements of the visual tree, each child tied to a target
 * through attached properties. A child's target comes from AttachedToName, looked up with
 * FindName, or else from AttachedTo. PositionX and PositionY place the child as a fraction of the
 * target's render size, alignment shifts it, and the Offset properties nudge the final rectangle.
 * Each LayoutUpdated event triggers one more arrange pass, so adorners follow targets that move.
 * Children implementing ISelfPositioningAdorner may place themselves instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace NorbeTix.UI.Adorners
{
  /// <summary>
  /// Provides functionality for adding adorner elements to a parent element
  /// </summary>
  /// <example>
  /// <![CDATA[
  /// <Grid>
  ///   <Decisions:AdornerLayer>
  ///     <Button Content="Page Adorner" Decisions:AdornerLayer.PositionX="0" Decisions:AdornerLayer.PositionY="0" Decisions:AdornerLayer.OffsetX="-75" Decisions:AdornerLayer.OffsetY="-75"></Button>
  ///   </Decisions:AdornerLayer>
  /// </Grid>]]>
  /// </example>
  public class AdornerLayer : Panel, IAdornerLayer
  {
    // Using a DependencyProperty as the backing store for AttachedToName.  This enables animation, styling, binding, etc...
    public static DependencyProperty AttachedToNameProperty =
      DependencyProperty.RegisterAttached("AttachedToName", typeof(string), typeof(AdornerLayer), null);

    // Using a DependencyProperty as the backing store for AttachedTo.  This enables animation, styling, binding, etc...
    public static DependencyProperty AttachedToProperty =
      DependencyProperty.RegisterAttached("AttachedTo", typeof(UIElement), typeof(AdornerLayer), null);

    // Using a DependencyProperty as the backing store for OffsetX.  This enables animation, styling, binding, etc...
    public static DependencyProperty OffsetXProperty =
      DependencyProperty.RegisterAttached("OffsetX", typeof(double), typeof(AdornerLayer), null);

    // Using a DependencyProperty as the backing store for OffsetY.  This enables animation, styling, binding, etc...
    public static DependencyProperty OffsetYProperty =
      DependencyProperty.RegisterAttached("OffsetY", typeof(double), typeof(AdornerLayer), null);

    // Using a DependencyProperty as the backing store for OffsetWidth.  This enables animation, styling, binding, etc...
    public static DependencyProperty OffsetWidthProperty =
      DependencyProperty.RegisterAttached("OffsetWidth", typeof(double), typeof(AdornerLayer), null);

    // Using a DependencyProperty as the backing store for OffsetHeight.  This enables animation, styling, binding, etc...
    public static DependencyProperty OffsetHeightProperty =
      DependencyProperty.RegisterAttached("OffsetHeight", typeof(double), typeof(AdornerLayer), null);

    // Using a DependencyProperty as the backing store for PositionX.  This enables animation, styling, binding, etc...
    public static DependencyProperty PositionXProperty =
      DependencyProperty.RegisterAttached("PositionX", typeof(double), typeof(AdornerLayer), null);

    // Using a DependencyProperty as the backing store for PositionY.  This enables animation, styling, binding, etc...
    public static DependencyProperty PositionYProperty =
      DependencyProperty.RegisterAttached("PositionY", typeof(double), typeof(AdornerLayer), null);

    public static string GetAttachedToName( DependencyObject target )
    {
      return (string)target.GetValue( AdornerLayer.AttachedToNameProperty );
    }

    public static void SetAttachedToName( DependencyObject target, string value )
    {
      target.SetValue( AdornerLayer.AttachedToNameProperty, value );
    }

    public static UIElement GetAttachedTo( DependencyObject target )
    {
      return (UIElement)target.GetValue( AdornerLayer.AttachedToProperty );
    }

    public static void SetAttachedTo( DependencyObject target, UIElement value )
    {
      target.SetValue( AdornerLayer.AttachedToProperty, value );
    }

    public static double GetOffsetX( DependencyObject target )
    {
      return (double)target.GetValue( AdornerLayer.OffsetXProperty );
    }

    public static void SetOffsetX( DependencyObject target, double value )
    {
      target.SetValue( AdornerLayer.OffsetXProperty, value );
    }

    public static double GetOffsetY( DependencyObject target )
    {
      return (double)target.GetValue( AdornerLayer.OffsetYProperty );
    }

    public static void SetOffsetY( DependencyObject target, double value )
    {
      target.SetValue( AdornerLayer.OffsetYProperty, value );
    }

    public static double GetOffsetWidth( DependencyObject target )
    {
      return (double)target.GetValue( AdornerLayer.OffsetWidthProperty );
    }

    public static void SetOffsetWidth( DependencyObject target, double value )
    {
      target.SetValue( AdornerLayer.OffsetWidthProperty, value );
    }

    public static double GetOffsetHeight( DependencyObject target )
    {
      return (double)target.GetValue( AdornerLayer.OffsetHeightProperty );
    }

    public static void SetOffsetHeight( DependencyObject target, double value )
    {
      target.SetValue( AdornerLayer.OffsetHeightProperty, value );
    }

    public static double GetPositionX( DependencyObject target )
    {
      return (double)target.GetValue( AdornerLayer.PositionXProperty );
    }

    public static void SetPositionX( DependencyObject target, double value )
    {
      target.SetValue( AdornerLayer.PositionXProperty, value );
    }

    public static double GetPositionY( DependencyObject target )
    {
      return (double)target.GetValue( AdornerLayer.PositionYProperty );
    }

    public static void SetPositionY( DependencyObject target, double value )
    {
      target.SetValue( AdornerLayer.PositionYProperty, value );
    }

    /// <summary>
    /// Toggled by OnLayoutUpdated to tell the arrange pass this class requested apart from any
    /// other layout pass.
    /// </summary>
    private bool updating;

    public AdornerLayer()
    {
      this.LayoutUpdated += this.OnLayoutUpdated;
    }

    /// <summary>
    /// Alternates on each LayoutUpdated event: the first event sets the flag and invalidates
    /// arrange, and the event raised by that resulting pass only clears the flag. Without the flag,
    /// every pass would request another and layout would never settle. With it, targets that moved
    /// still get their adorners placed again once.
    /// </summary>
    public void OnLayoutUpdated(object sender, EventArgs e)
    {
      if( this.updating )
      {
        this.updating = false;
      }
      else
      {
        this.updating = true;
        this.InvalidateArrange();
      }
    }

    /// <summary>
    /// Measures every child with the full available size and reports the largest width and height
    /// seen; children of 40x10 and 20x30 give 40x30, and an empty layer wants 0x0.
    /// </summary>
    protected sealed override Size MeasureOverride( Size availableSize )
    {
      Size desiredSize = new Size( 0, 0 );
      foreach( UIElement child in this.Children )
      {
        child.Measure( availableSize );
        desiredSize = new Size(
          Math.Max( desiredSize.Width, child.DesiredSize.Width ),
          Math.Max( desiredSize.Height, child.DesiredSize.Height ) );
      }

      return desiredSize;
    }

    /// <summary>
    /// Always returns the whole final size, whatever the children occupy.
    /// </summary>
    protected sealed override Size ArrangeOverride( Size finalSize )
    {
      this.InternalArrangeOverride( finalSize );

      return finalSize;
    }

    /// <summary>
    /// A self-positioning child with no resolvable target is left unarranged, and one whose
    /// Position call returns true counts as placed. All other children go through ArrangeChild.
    /// </summary>
    protected virtual void InternalArrangeOverride( Size finalSize )
    {
      foreach( UIElement child in this.Children )
      {
        UIElement attachedElement;

        if( child is ISelfPositioningAdorner )
        {
          attachedElement = this.GetAttachedToElement( child );
          if( attachedElement == null )
            continue;

          if( ( (ISelfPositioningAdorner)child ).Position( this, attachedElement ) )
            continue;
        }

        this.ArrangeChild( child, finalSize );
      }
    }

    /// <summary>
    /// Arranges a single child adorner.
    /// </summary>
    protected virtual void ArrangeChild( UIElement child, Size size )
    {
      // Children with no resolvable target are skipped without being arranged.
      UIElement attachedElement = this.GetAttachedToElement( child );
      if( attachedElement == null )
        return;

      double x = AdornerLayer.GetPositionX( child );
      double y = AdornerLayer.GetPositionY( child );

      // NaN or infinite positions fall back to 0, the target's top-left corner.
      if( double.IsNaN( x ) || double.IsInfinity( x ) )
        x = 0;

      if( double.IsNaN( y ) || double.IsInfinity( y ) )
        y = 0;

      GeneralTransform baseTransform = null;

      try
      {
        baseTransform = attachedElement.TransformToVisual( this );
      }
      catch( ArgumentException )
      {
        // The display might have changed - hide the adorner
        child.Visibility = Visibility.Collapsed;
        return;
      }

      Rect rect = new Rect(
        baseTransform.Transform( new Point( 0, 0 ) ),
        attachedElement.RenderSize );

      // The rectangle starts at the target's origin in this layer's coordinates, with the target's
      // size, then moves by the position fractions. A 200x100 target at (50,20) with PositionX 1
      // and PositionY 0.5 gives X 250 and Y 70, the middle of its right edge. Values outside 0 to
      // 1 place the adorner beyond the target.
      rect.X += x * attachedElement.RenderSize.Width;
      rect.Y += y * attachedElement.RenderSize.Height;

      // A child that is not a FrameworkElement keeps the target's size and is anchored by its
      // top-left corner.
      if( child is FrameworkElement )
      {
        FrameworkElement fe = (FrameworkElement)child;

        // Stretch takes the target's width. Otherwise the child's desired width is used and the
        // anchor point becomes its centre or right edge: a 30-wide Right-aligned child at X 250
        // moves to X 220, so its right edge meets the anchor.
        if( fe.HorizontalAlignment == HorizontalAlignment.Stretch )
        {
          rect.Width = attachedElement.RenderSize.Width;
        }
        else
        {
          rect.Width = fe.DesiredSize.Width;

          if( fe.HorizontalAlignment == HorizontalAlignment.Center )
            rect.X -= fe.DesiredSize.Width / 2;
          else if( fe.HorizontalAlignment == HorizontalAlignment.Right )
            rect.X -= fe.DesiredSize.Width;
        }

        if( fe.VerticalAlignment == VerticalAlignment.Stretch )
        {
          rect.Height = attachedElement.RenderSize.Height;
        }
        else
        {
          rect.Height = fe.DesiredSize.Height;

          // Vertical alignment works the same way, except that Bottom lifts the child one extra
          // pixel, so its bottom edge sits just above the anchor.
          if( fe.VerticalAlignment == VerticalAlignment.Center )
            rect.Y -= fe.DesiredSize.Height / 2;
          else if( fe.VerticalAlignment == VerticalAlignment.Bottom )
            rect.Y -= ( fe.DesiredSize.Height + 1 );
        }
      }

      // Offsets are applied last, in pixels, after the fractions and alignment. A NaN or infinite
      // offset is skipped alone, so the other offsets still take effect.
      double offsetX = AdornerLayer.GetOffsetX( child );
      double offsetY = AdornerLayer.GetOffsetY( child );
      double offsetWidth = AdornerLayer.GetOffsetWidth( child );
      double offsetHeight = AdornerLayer.GetOffsetHeight( child );

      if( !double.IsInfinity( offsetX ) && !double.IsNaN( offsetX ) )
        rect.X += offsetX;
      if( !double.IsInfinity( offsetY ) && !double.IsNaN( offsetY ) )
        rect.Y += offsetY;
      if( !double.IsInfinity( offsetWidth ) && !double.IsNaN( offsetWidth ) )
        rect.Width += offsetWidth;
      if( !double.IsInfinity( offsetHeight ) && !double.IsNaN( offsetHeight ) )
        rect.Height += offsetHeight;

      child.Arrange( rect );
    }

    /// <summary>
    /// A name in AttachedToName wins when FindName resolves it from this layer. If the name is
    /// empty or unresolved, the element reference in AttachedTo is used, and null means the child
    /// has no target.
    /// </summary>
    protected UIElement GetAttachedToElement( UIElement child )
    {
      UIElement attachedElement = null;

      string attachedToElementName = AdornerLayer.GetAttachedToName( child );
      if( !string.IsNullOrEmpty( attachedToElementName ) )
        attachedElement = this.FindName( attachedToElementName ) as UIElement;

      if( attachedElement == null )
        attachedElement = AdornerLayer.GetAttachedTo( child );

      return attachedElement;
    }

    /// <summary>
    /// Attached values are set before the child is added, so the first arrange already sees them.
    /// Any exception from Children.Add is discarded and the method returns normally, leaving those
    /// values set on the element.
    /// </summary>
    public void AddAdorner( UIElement target, UIElement adorner, double positionX, double positionY )
    {
      AdornerLayer.SetAttachedTo( adorner, target );
      AdornerLayer.SetPositionX( adorner, positionX );
      AdornerLayer.SetPositionY( adorner, positionY );

      try
      {
        this.Children.Add( adorner );
      }
      catch( Exception )
      {
        
      }
    }

    /// <summary>
    /// Changes only the position fractions; the target and the offsets stay as they are.
    /// </summary>
    public void UpdateAdorner( UIElement adorner, double positionX, double positionY )
    {
      AdornerLayer.SetPositionX( adorner, positionX );
      AdornerLayer.SetPositionY( adorner, positionY );
    }

    /// <summary>
    /// Re-targets and repositions an existing child, or adds it when absent, so repeated calls
    /// never add the same element twice. Offsets already on the element are kept either way.
    /// </summary>
    public void EnsureAdorner( UIElement target, UIElement adorner, double positionX, double positionY )
    {
      if( this.Children.Contains( adorner ) )
      {
        AdornerLayer.SetAttachedTo( adorner, target );
        UpdateAdorner( adorner, positionX, positionY );
      }
      else
        AddAdorner( target, adorner, positionX, positionY );
    }

    /// <summary>
    /// Elements that are not children are ignored. For a child, all eight attached values are
    /// cleared before removal, so none carry over if the element is added to a layer again.
    /// </summary>
    public void RemoveAdorner( UIElement adorner )
    {
      if( !this.Children.Contains( adorner ) )
        return;

      adorner.ClearValue( AdornerLayer.AttachedToProperty );
      adorner.ClearValue( AdornerLayer.AttachedToNameProperty );
      adorner.ClearValue( AdornerLayer.OffsetXProperty );
      adorner.ClearValue( AdornerLayer.OffsetYProperty );
      adorner.ClearValue( AdornerLayer.OffsetWidthProperty );
      adorner.ClearValue( AdornerLayer.OffsetHeightProperty );
      adorner.ClearValue( AdornerLayer.PositionXProperty );
      adorner.ClearValue( AdornerLayer.PositionYProperty );

      this.Children.Remove( adorner );
    }

    public void RemoveAdorners( UIElement target )
    {
      // The children are copied first because RemoveAdorner changes the Children collection during
      // the loop. Matching uses the resolved target, so an adorner bound by name counts as
      // attached to the element that name finds.
      List<UIElement> adorners = new List<UIElement>( this.Children.OfType<UIElement>() );
      foreach( UIElement adorner in adorners )
      {
        UIElement attachedTo = this.GetAttachedToElement( adorner );
        if( attachedTo == target )
          this.RemoveAdorner( adorner );
      }
    }

    public void RemoveAllAdorners()
    {
      List<UIElement> adorners = new List<UIElement>( this.Children.OfType<UIElement>() );
      foreach( UIElement adorner in adorners )
      {
        UIElement attachedTo = this.GetAttachedToElement( adorner );
        // Only children with a resolvable target are removed; ones with neither a findable name
        // nor an AttachedTo value stay in the layer.
        if( attachedTo != null )
          this.RemoveAdorner( adorner );
      }
    }

      /// <summary>
      /// Stores the pixel offsets that ArrangeChild adds after positioning; 0 or NaN leaves that
      /// edge unchanged.
      /// </summary>
      public void SetAdornerOffsets( UIElement adorner, double offsetX, double offsetY, double offsetWidth, double offsetHeight )
      {
         AdornerLayer.SetOffsetX( adorner, offsetX );
         AdornerLayer.SetOffsetY( adorner, offsetY );
         AdornerLayer.SetOffsetWidth( adorner, offsetWidth );
         AdornerLayer.SetOffsetHeight( adorner, offsetHeight );
      }
  }
}
