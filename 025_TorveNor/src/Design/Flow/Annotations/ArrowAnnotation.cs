  /*
   * Holds the serializable state of an arrow on a flow diagram: a color string plus start and end
   * coordinates. Each property raises a change notification through the inherited
   * OnPropertyChanged when set. SetBounds turns a box given as an origin, width and height into
   * the two endpoints by going through those setters.
   */
  using TorveNor;
  using System.Runtime.Serialization;
  using TorveNor.Design.ConfigurationStorage.Attributes;
  using TorveNor.Design.Properties;
  using TorveNor.Design.Properties.Attributes;
  using TorveNor.Design.Flow;
  
  namespace TorveNor.Design.Flow.Annotations
  {
      [DataContract]
      public sealed class ArrowAnnotation : FlowAnnotation
      {
          public ArrowAnnotation()
          {
          
          }
  
          [DataMember]
          [ColorPickerEditor(true)]
          [PropertyClassification(10, "Arrow color", "Display")]
          public string ArrowColor
          {
              get => arrowColor;
              // Unlike the coordinate setters, assigning the same color again still raises the
              // change notification.
              set
              {
                  arrowColor = value;
                  OnPropertyChanged(nameof(ArrowColor));
              }
          }
          [WritableValue] private string arrowColor = null;
  
          [PropertyClassification(10, "X", "Display", "Start Point")]
          [DataMember]
          public double StartX
          {
              get { return startX; }
              set
              {
                  // This is an exact equality check: an unchanged value returns early, so no
                  // notification fires. The other three coordinates follow the same pattern.
                  if (startX == value)
                      return;
                
                  startX = value;
                  // The string literal must match the property name, or listeners keyed on StartX
                  // will not see the change.
                  OnPropertyChanged("StartX");
              }
          }
          [WritableValue] private double startX = 0;
  
          [PropertyClassification(20, "Y", "Display", "Start Point")]
          [DataMember]
          public double StartY
          {
              get { return startY; }
              set
              {
                  if (startY == value)
                      return;
                
                  startY = value;
                  OnPropertyChanged("StartY");
              }
          }
          [WritableValue] private double startY = 0;
  
          [PropertyClassification(10, "X", "Display", "End Point")]
          [DataMember]
          public double EndX
          {
              get { return endX; }
              set
              {
                  if (endX == value)
                      return;
                
                  endX = value;
                  OnPropertyChanged("EndX");
              }
          }
          /// <summary>
          /// With the zero start defaults, a new arrow runs from (0,0) to (10,10).
          /// </summary>
          [WritableValue] private double endX = 10;
  
          [PropertyClassification(20, "Y", "Display", "End Point")]
          [DataMember]
          public double EndY
          {
              get { return endY; }
              set
              {
                  if (endY == value)
                      return;
                
                  endY = value;
                  OnPropertyChanged("EndY");
              }
          }
          [WritableValue] private double endY = 10;
      
          public override void SetBounds(double x, double y, double width, double height)
          {
              // Width and height are added to the origin rather than forming a normalized
              // rectangle, so negative sizes reverse the arrow. For example, x=5, y=2, width=-3,
              // height=4 gives start (5,2) and end (2,6). Only coordinates that actually change
              // raise notifications.
              StartX = x;
              StartY = y;
              EndX = x + width;
              EndY = y + height;
          }
      }
      
  }
