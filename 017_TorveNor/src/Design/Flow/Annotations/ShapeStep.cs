/*
 * Supplies default shape settings for an annotation flow step based on the shape type chosen at
 * construction, and adds the step's text to the additional data it reports. The
 * DefaultShapeSettings getter walks an if/else chain over initialShape. Most branches build a new
 * FlowStepShapeSettings on every read, varying the image id, size, border and background colours,
 * and border width. Flow starts from BaseLinkedFlowStep.CreateFlowShape, and Diamond from
 * RunRuleFlowStep.SetupRuleDefaults, before colours are applied; any shape without its own branch
 * gets a generic 122 by 122 box. Apart from FlowStep, initialShape is the only state the getter
 * reads, so it must be set before the settings are read.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.Utilities;
using NorbeTix.UI.Utilities;
using TorveNor.ServiceLayer.Services.Theme;
using System;
using System.Collections.Generic;

namespace TorveNor.Design.Flow.Annotations
{
    /// <summary>
    /// An annotation step whose default appearance is chosen by initialShape. It meets
    /// IStepWithDefaultShapeSettings through the DefaultShapeSettings property.
    /// </summary>
    [Writable]
    public class ShapeStep : BaseAnnotationStepWithDynamicData, IStepWithDefaultShapeSettings
    {
        /// <summary>
        /// Chooses the branch DefaultShapeSettings takes. The property reads it on every access, so
        /// a later change to this field changes the defaults returned on the next read.
        /// </summary>
        [WritableValue]
        private FlowStepShapeType initialShape;

        /// <summary>
        /// Stores the shape type after the base constructor has run; the constructor initialises
        /// nothing else.
        /// </summary>
        public ShapeStep(FlowStepShapeType initialShape)
            : base()
        {
            this.initialShape = initialShape;
        }

        /// <summary>
        /// Each read rebuilds the result from initialShape. Except for Flow, whose object comes
        /// from CreateFlowShape, callers get a fresh object, so editing one result does not alter
        /// what the next read returns.
        /// </summary>
        public virtual FlowStepShapeSettings DefaultShapeSettings
        {
            get
            {
                // Plain colour names used only by the Form, Task, Page, Diamond and fallback
                // branches; every other branch writes its colours inline.
                string defaultColor = "black";
                string defaultBackground = "white";

                if (initialShape == FlowStepShapeType.Flow)
                {
                    // Starts from the flow shape that CreateFlowShape builds with false. Its
                    // ShapeSettings is then replaced outright, so any colours CreateFlowShape put
                    // there give way to a #FFFFFF border, a #858585 background and border width 1.
                    FlowStepShapeSettings ss = BaseLinkedFlowStep.CreateFlowShape(false);
                    ss.ShapeSettings = new FlowStepCustomShapeSettings
                    {
                        BorderColor = new DesignerColor()
                        {
                            Type = ThemeGradientType.SolidColor,
                            ColorName = "#FFFFFF"
                        },
                        BackgroundColor = new DesignerColor()
                        {
                            Type = ThemeGradientType.SolidColor,
                            ColorName = "#858585"
                        },
                        BorderWidth = 1
                    };

                    // Flow returns the object it received from CreateFlowShape after the
                    // replacement above, keeping whatever shape type, image and size that call
                    // set.
                    return ss;
                }
                else if (initialShape == FlowStepShapeType.Form)
                {
                    // Form, Task and Page differ only in their image file. All three set
                    // ShapeType, leave HasImage false, measure 86 wide by 110 high, and draw a
                    // black border of width 1 on a white background.
                    return new FlowStepShapeSettings()
                    {
                        HasImage = false,
                        ShapeType = initialShape,
                        Image = new ImageInfo() { ImageId = "flow step images|page_form.svg", ImageType = ImageInfoType.StoredImage },
                        ShapeSettings = new FlowStepCustomShapeSettings
                        {
                            BorderColor = new DesignerColor()
                            {
                                Type = ThemeGradientType.SolidColor,
                                ColorName = defaultColor
                            },
                            BackgroundColor = new DesignerColor()
                            {
                                Type = ThemeGradientType.SolidColor,
                                ColorName = defaultBackground
                            },
                            BorderWidth = 1
                        },
                        Width = 86,
                        Height = 110
                    };
                }
                else if (initialShape == FlowStepShapeType.Task)
                {
                    // Identical to the Form branch except for page_task.svg.
                    return new FlowStepShapeSettings()
                    {
                        HasImage = false,
                        ShapeType = initialShape,
                        Image = new ImageInfo() { ImageId = "flow step images|page_task.svg", ImageType = ImageInfoType.StoredImage },
                        ShapeSettings = new FlowStepCustomShapeSettings
                        {
                            BorderColor = new DesignerColor()
                            {
                                Type = ThemeGradientType.SolidColor,
                                ColorName = defaultColor
                            },
                            BackgroundColor = new DesignerColor()
                            {
                                Type = ThemeGradientType.SolidColor,
                                ColorName = defaultBackground
                            },
                            BorderWidth = 1
                        },
                        Width = 86,
                        Height = 110
                    };
                }
                else if (initialShape == FlowStepShapeType.Page)
                {
                    // Identical to the Form branch except for page_empty.svg.
                    return new FlowStepShapeSettings()
                    {
                        HasImage = false,
                        ShapeType = initialShape,
                        Image = new ImageInfo() { ImageId = "flow step images|page_empty.svg", ImageType = ImageInfoType.StoredImage },
                        ShapeSettings = new FlowStepCustomShapeSettings
                        {
                            BorderColor = new DesignerColor()
                            {
                                Type = ThemeGradientType.SolidColor,
                                ColorName = defaultColor
                            },
                            BackgroundColor = new DesignerColor()
                            {
                                Type = ThemeGradientType.SolidColor,
                                ColorName = defaultBackground
                            },
                            BorderWidth = 1
                        },
                        Width = 86,
                        Height = 110
                    };
                }
                else if (initialShape == FlowStepShapeType.Diamond)
                {
                    // Diamond builds its settings from the step's own FlowStep and sets ShapeType
                    // to Diamond. It then hands them to SetupRuleDefaults before any colours are
                    // set.
                    var ss = new FlowStepShapeSettings(FlowStep)
                    {
                        ShapeType = initialShape
                    };

                    RunRuleFlowStep.SetupRuleDefaults(ss);

                    // Assigned after SetupRuleDefaults, so this black, white and width-1 style is
                    // what callers receive whatever that call put into ShapeSettings; moving this
                    // above the call would let the call's values stand instead.
                    ss.ShapeSettings = new FlowStepCustomShapeSettings
                    {
                        BorderColor = new DesignerColor()
                        {
                            Type = ThemeGradientType.SolidColor,
                            ColorName = defaultColor
                        },
                        BackgroundColor = new DesignerColor()
                        {
                            Type = ThemeGradientType.SolidColor,
                            ColorName = defaultBackground
                        },
                        BorderWidth = 1
                    };

                    return ss;
                }
                else if (initialShape == FlowStepShapeType.Waypoint)
                {
                    // From Waypoint onward the named branches set HasImage and an image but not
                    // ShapeType, and only Square and NewSquare set Width and Height. The rest keep
                    // whatever the parameterless FlowStepShapeSettings constructor gives. Waypoint
                    // pairs a #FFFFFF border with a white background and sets no BorderWidth.
                    return new FlowStepShapeSettings()
                    {
                        HasImage = true,
                        Image = new ImageInfo() { ImageId = "flow step images|waypoint.svg", ImageType = ImageInfoType.StoredImage },
                        ShapeSettings = new FlowStepCustomShapeSettings
                        {
                            BorderColor = new DesignerColor()
                            {
                                Type = ThemeGradientType.SolidColor,
                                ColorName = "#FFFFFF"
                            },
                            BackgroundColor = new DesignerColor()
                            {
                                Type = ThemeGradientType.SolidColor,
                                ColorName = "white"
                            }
                        }
                    };
                }
                else if (initialShape == FlowStepShapeType.RuleSet)
                {
                    // RuleSet matches Waypoint apart from its image, rule_set.svg.
                    return new FlowStepShapeSettings()
                    {
                        HasImage = true,
                        Image = new ImageInfo() { ImageId = "flow step images|rule_set.svg", ImageType = ImageInfoType.StoredImage },
                        ShapeSettings = new FlowStepCustomShapeSettings
                        {
                            BorderColor = new DesignerColor()
                            {
                                Type = ThemeGradientType.SolidColor,
                                ColorName = "#FFFFFF"
                            },
                            BackgroundColor = new DesignerColor()
                            {
                                Type = ThemeGradientType.SolidColor,
                                ColorName = "white"
                            }
                        }
                    };
                }
                else if (initialShape == FlowStepShapeType.ArrowUp)
                {
                    // The four arrow branches take images from the plain| set, use
                    // DesignerColor.Transparent for the border and white for the background, set
                    // HasImage true, and differ only in the image id.
                    return new FlowStepShapeSettings()
                    {
                        HasImage = true,
                        Image = new ImageInfo() { ImageId = "plain|arrow_up.svg", ImageType = ImageInfoType.StoredImage },
                        ShapeSettings = new FlowStepCustomShapeSettings
                        {
                            BorderColor = DesignerColor.Transparent,
                            BackgroundColor = new DesignerColor()
                            {
                                Type = ThemeGradientType.SolidColor,
                                ColorName = "white"
                            }
                        }
                    };
                }
                else if (initialShape == FlowStepShapeType.ArrowDown)
                {
                    // Same as ArrowUp with arrow_down.svg.
                    return new FlowStepShapeSettings()
                    {
                        HasImage = true,
                        Image = new ImageInfo() { ImageId = "plain|arrow_down.svg", ImageType = ImageInfoType.StoredImage },
                        ShapeSettings = new FlowStepCustomShapeSettings
                        {
                            BorderColor = DesignerColor.Transparent,
                            BackgroundColor = new DesignerColor()
                            {
                                Type = ThemeGradientType.SolidColor,
                                ColorName = "white"
                            }
                        }
                    };
                }
                else if (initialShape == FlowStepShapeType.ArrowLeft)
                {
                    // Same as ArrowUp with arrow_left.svg.
                    return new FlowStepShapeSettings()
                    {
                        HasImage = true,
                        Image = new ImageInfo() { ImageId = "plain|arrow_left.svg", ImageType = ImageInfoType.StoredImage },
                        ShapeSettings = new FlowStepCustomShapeSettings
                        {
                            BorderColor = DesignerColor.Transparent,
                            BackgroundColor = new DesignerColor()
                            {
                                Type = ThemeGradientType.SolidColor,
                                ColorName = "white"
                            }
                        }
                    };
                }
                else if (initialShape == FlowStepShapeType.ArrowRight)
                {
                    // Same as ArrowUp with arrow_right.svg.
                    return new FlowStepShapeSettings()
                    {
                        HasImage = true,
                        Image = new ImageInfo() { ImageId = "plain|arrow_right.svg", ImageType = ImageInfoType.StoredImage },
                        ShapeSettings = new FlowStepCustomShapeSettings
                        {
                            BorderColor = DesignerColor.Transparent,
                            BackgroundColor = new DesignerColor()
                            {
                                Type = ThemeGradientType.SolidColor,
                                ColorName = "white"
                            }
                        }
                    };
                }
                else if (initialShape == FlowStepShapeType.Circle)
                {
                    // Circle follows the arrow pattern (transparent border, white background,
                    // HasImage true) with circle.svg from the flow step images set.
                    return new FlowStepShapeSettings()
                    {
                        HasImage = true,
                        Image = new ImageInfo() { ImageId = "flow step images|circle.svg", ImageType = ImageInfoType.StoredImage },
                        ShapeSettings = new FlowStepCustomShapeSettings
                        {
                            BorderColor = DesignerColor.Transparent,
                            BackgroundColor = new DesignerColor()
                            {
                                Type = ThemeGradientType.SolidColor,
                                ColorName = "white"
                            }
                        }
                    };
                }
                else if (initialShape == FlowStepShapeType.SimpleCircle)
                {
                    // Same as Circle with circle_simple.svg.
                    return new FlowStepShapeSettings()
                    {
                        HasImage = true,
                        Image = new ImageInfo() { ImageId = "flow step images|circle_simple.svg", ImageType = ImageInfoType.StoredImage },
                        ShapeSettings = new FlowStepCustomShapeSettings
                        {
                            BorderColor = DesignerColor.Transparent,
                            BackgroundColor = new DesignerColor()
                            {
                                Type = ThemeGradientType.SolidColor,
                                ColorName = "white"
                            }
                        }
                    };
                }
                else if (initialShape == FlowStepShapeType.Cube)
                {
                    // Cube takes its image from the shapes| set and otherwise matches Circle.
                    return new FlowStepShapeSettings()
                    {
                        HasImage = true,
                        Image = new ImageInfo() { ImageId = "shapes|cube.svg", ImageType = ImageInfoType.StoredImage },
                        ShapeSettings = new FlowStepCustomShapeSettings
                        {
                            BorderColor = DesignerColor.Transparent,
                            BackgroundColor = new DesignerColor()
                            {
                                Type = ThemeGradientType.SolidColor,
                                ColorName = "white"
                            }
                        }
                    };
                }
                else if (initialShape == FlowStepShapeType.Image)
                {
                    // The Image shape uses image_viewer.svg with the same transparent-border,
                    // white-background style.
                    return new FlowStepShapeSettings()
                    {
                        HasImage = true,
                        Image = new ImageInfo() { ImageId = "flow step images|image_viewer.svg", ImageType = ImageInfoType.StoredImage },
                        ShapeSettings = new FlowStepCustomShapeSettings
                        {
                            BorderColor = DesignerColor.Transparent,
                            BackgroundColor = new DesignerColor()
                            {
                                Type = ThemeGradientType.SolidColor,
                                ColorName = "white"
                            }
                        }
                    };
                }
                else if (initialShape == FlowStepShapeType.SimpleRectangle)
                {
                    // SimpleRectangle sets HasImage false while still naming shape_rectangle.svg,
                    // and gives an explicit #000000 border on white. It sets no size and no
                    // BorderWidth.
                    return new FlowStepShapeSettings()
                    {
                        HasImage = false,
                        Image = new ImageInfo() { ImageId = "plain|shape_rectangle.svg", ImageType = ImageInfoType.StoredImage },
                        ShapeSettings = new FlowStepCustomShapeSettings
                        {
                            BorderColor = new DesignerColor()
                            {
                                Type = ThemeGradientType.SolidColor,
                                ColorName = "#000000"
                            },
                            BackgroundColor = new DesignerColor()
                            {
                                Type = ThemeGradientType.SolidColor,
                                ColorName = "white"
                            }
                        }

                    };
                }
                else if (initialShape == FlowStepShapeType.Cylinder)
                {
                    // Cylinder follows the transparent-border pattern with
                    // plain|object_cylinder.svg.
                    return new FlowStepShapeSettings()
                    {
                        HasImage = true,
                        Image = new ImageInfo() { ImageId = "plain|object_cylinder.svg", ImageType = ImageInfoType.StoredImage },
                        ShapeSettings = new FlowStepCustomShapeSettings
                        {
                            BorderColor = DesignerColor.Transparent,
                            BackgroundColor = new DesignerColor()
                            {
                                Type = ThemeGradientType.SolidColor,
                                ColorName = "white"
                            }
                        }
                    };
                }
                else if (initialShape == FlowStepShapeType.SimpleDiamond)
                {
                    // SimpleDiamond is separate from Diamond: it does not use FlowStep or rule
                    // defaults, only diamond_simple.svg with a transparent border on white.
                    return new FlowStepShapeSettings()
                    {
                        HasImage = true,
                        Image = new ImageInfo() { ImageId = "flow step images|diamond_simple.svg", ImageType = ImageInfoType.StoredImage },
                        ShapeSettings = new FlowStepCustomShapeSettings
                        {
                            BorderColor = DesignerColor.Transparent,
                            BackgroundColor = new DesignerColor()
                            {
                                Type = ThemeGradientType.SolidColor,
                                ColorName = "white"
                            }
                        }
                    };
                }
                else if (initialShape == FlowStepShapeType.Square)
                {
                    // Square uses SimpleRectangle's image and black-on-white colours but fixes the
                    // size at 160 wide by 120 high.
                    return new FlowStepShapeSettings()
                    {
                        HasImage = false,
                        Width = 160,
                        Height = 120,
                        Image = new ImageInfo() { ImageId = "plain|shape_rectangle.svg", ImageType = ImageInfoType.StoredImage },
                        ShapeSettings = new FlowStepCustomShapeSettings
                        {
                            BorderColor = new DesignerColor()
                            {
                                Type = ThemeGradientType.SolidColor,
                                ColorName = "#000000"
                            },
                            BackgroundColor = new DesignerColor()
                            {
                                Type = ThemeGradientType.SolidColor,
                                ColorName = "white"
                            }
                        }
                    };

                }
                else if (initialShape == FlowStepShapeType.NewSquare)
                {
                    // NewSquare is Square at a smaller size, 80 wide by 50 high, with the same
                    // image and colours.
                    return new FlowStepShapeSettings()
                    {
                        HasImage = false,
                        Width = 80,
                        Height = 50,
                        Image = new ImageInfo() { ImageId = "plain|shape_rectangle.svg", ImageType = ImageInfoType.StoredImage },
                        ShapeSettings = new FlowStepCustomShapeSettings
                        {
                            BorderColor = new DesignerColor()
                            {
                                Type = ThemeGradientType.SolidColor,
                                ColorName = "#000000"
                            },
                            BackgroundColor = new DesignerColor()
                            {
                                Type = ThemeGradientType.SolidColor,
                                ColorName = "white"
                            }
                        }
                    };

                }
                else if (initialShape == FlowStepShapeType.SimpleFlowShape)
                {
                    // SimpleFlowShape uses shapes|square.svg with HasImage true and the same
                    // #FFFFFF border on white as Waypoint.
                    return new FlowStepShapeSettings()
                    {
                        HasImage = true,
                        Image = new ImageInfo() { ImageId = "shapes|square.svg", ImageType = ImageInfoType.StoredImage },
                        ShapeSettings = new FlowStepCustomShapeSettings
                        {
                            BorderColor = new DesignerColor()
                            {
                                Type = ThemeGradientType.SolidColor,
                                ColorName = "#FFFFFF"
                            },
                            BackgroundColor = new DesignerColor()
                            {
                                Type = ThemeGradientType.SolidColor,
                                ColorName = "white"
                            }
                        }
                    };
                }
                else if (initialShape == FlowStepShapeType.DMNBusinessKnowledge)
                {
                    // The four DMN branches share this #FFFFFF-border, white-background,
                    // HasImage-true style and differ only in their DMN_ image file.
                    return new FlowStepShapeSettings()
                    {
                        HasImage = true,
                        Image = new ImageInfo() { ImageId = "flow step images|DMN_Business_Knowledge.svg", ImageType = ImageInfoType.StoredImage },
                        ShapeSettings = new FlowStepCustomShapeSettings
                        {
                            BorderColor = new DesignerColor()
                            {
                                Type = ThemeGradientType.SolidColor,
                                ColorName = "#FFFFFF"
                            },
                            BackgroundColor = new DesignerColor()
                            {
                                Type = ThemeGradientType.SolidColor,
                                ColorName = "white"
                            }
                        }
                    };

                }
                else if (initialShape == FlowStepShapeType.DMNDecision)
                {
                    // Same DMN style with DMN_decision.svg.
                    return new FlowStepShapeSettings()
                    {
                        HasImage = true,
                        Image = new ImageInfo() { ImageId = "flow step images|DMN_decision.svg", ImageType = ImageInfoType.StoredImage },
                        ShapeSettings = new FlowStepCustomShapeSettings
                        {
                            BorderColor = new DesignerColor()
                            {
                                Type = ThemeGradientType.SolidColor,
                                ColorName = "#FFFFFF"
                            },
                            BackgroundColor = new DesignerColor()
                            {
                                Type = ThemeGradientType.SolidColor,
                                ColorName = "white"
                            }
                        }
                    };

                }
                else if (initialShape == FlowStepShapeType.DMNInputData)
                {
                    // Same DMN style with DMN_input.svg.
                    return new FlowStepShapeSettings()
                    {
                        HasImage = true,
                        Image = new ImageInfo() { ImageId = "flow step images|DMN_input.svg", ImageType = ImageInfoType.StoredImage },
                        ShapeSettings = new FlowStepCustomShapeSettings
                        {
                            BorderColor = new DesignerColor()
                            {
                                Type = ThemeGradientType.SolidColor,
                                ColorName = "#FFFFFF"
                            },
                            BackgroundColor = new DesignerColor()
                            {
                                Type = ThemeGradientType.SolidColor,
                                ColorName = "white"
                            }
                        }
                    };

                }
                else if (initialShape == FlowStepShapeType.DMNKnowledgeSource)
                {
                    // Same DMN style with DMN_Knowledge_source.svg.
                    return new FlowStepShapeSettings()
                    {
                        HasImage = true,
                        Image = new ImageInfo() { ImageId = "flow step images|DMN_Knowledge_source.svg", ImageType = ImageInfoType.StoredImage },
                        ShapeSettings = new FlowStepCustomShapeSettings
                        {
                            BorderColor = new DesignerColor()
                            {
                                Type = ThemeGradientType.SolidColor,
                                ColorName = "#FFFFFF"
                            },
                            BackgroundColor = new DesignerColor()
                            {
                                Type = ThemeGradientType.SolidColor,
                                ColorName = "white"
                            }
                        }
                    };

                }
                else if (initialShape == FlowStepShapeType.None)
                {
                    // None has its own branch with none.svg in the DMN style, so it does not reach
                    // the generic fallback below.
                    return new FlowStepShapeSettings()
                    {
                        HasImage = true,
                        Image = new ImageInfo() { ImageId = "flow step images|none.svg", ImageType = ImageInfoType.StoredImage },
                        ShapeSettings = new FlowStepCustomShapeSettings
                        {
                            BorderColor = new DesignerColor()
                            {
                                Type = ThemeGradientType.SolidColor,
                                ColorName = "#FFFFFF"
                            },
                            BackgroundColor = new DesignerColor()
                            {
                                Type = ThemeGradientType.SolidColor,
                                ColorName = "white"
                            }
                        }
                    };
                }
                else if (initialShape == FlowStepShapeType.TriangleLeft)
                {
                    // The six triangle branches set a #000000 border colour but a BorderWidth of 0
                    // on a white background, each with its own triangle image and HasImage true.
                    return new FlowStepShapeSettings()
                    {
                        HasImage = true,
                        Image = new ImageInfo() { ImageId = "flow step images|triangle_left_branch.svg", ImageType = ImageInfoType.StoredImage },
                        ShapeSettings = new FlowStepCustomShapeSettings
                        {
                            BorderColor = new DesignerColor()
                            {
                                Type = ThemeGradientType.SolidColor,
                                ColorName = "#000000"
                            },
                            BackgroundColor = new DesignerColor()
                            {
                                Type = ThemeGradientType.SolidColor,
                                ColorName = "white"
                            },
                            BorderWidth = 0
                        }
                    };
                }
                else if (initialShape == FlowStepShapeType.SimpleTriangleLeft)
                {
                    // Same triangle style with triangle_left_simple.svg.
                    return new FlowStepShapeSettings()
                    {
                        HasImage = true,
                        Image = new ImageInfo() { ImageId = "flow step images|triangle_left_simple.svg", ImageType = ImageInfoType.StoredImage },
                        ShapeSettings = new FlowStepCustomShapeSettings
                        {
                            BorderColor = new DesignerColor()
                            {
                                Type = ThemeGradientType.SolidColor,
                                ColorName = "#000000"
                            },
                            BackgroundColor = new DesignerColor()
                            {
                                Type = ThemeGradientType.SolidColor,
                                ColorName = "white"
                            },
                            BorderWidth = 0
                        }
                    };
                }
                else if (initialShape == FlowStepShapeType.TriangleRight)
                {
                    // Same triangle style with triangle_right_merge.svg.
                    return new FlowStepShapeSettings()
                    {
                        HasImage = true,
                        Image = new ImageInfo() { ImageId = "flow step images|triangle_right_merge.svg", ImageType = ImageInfoType.StoredImage },
                        ShapeSettings = new FlowStepCustomShapeSettings
                        {
                            BorderColor = new DesignerColor()
                            {
                                Type = ThemeGradientType.SolidColor,
                                ColorName = "#000000"
                            },
                            BackgroundColor = new DesignerColor()
                            {
                                Type = ThemeGradientType.SolidColor,
                                ColorName = "white"
                            },
                            BorderWidth = 0
                        }
                    };
                }
                else if (initialShape == FlowStepShapeType.SimpleTriangleRight)
                {
                    // Same triangle style with triangle_right_simple.svg.
                    return new FlowStepShapeSettings()
                    {
                        HasImage = true,
                        Image = new ImageInfo() { ImageId = "flow step images|triangle_right_simple.svg", ImageType = ImageInfoType.StoredImage },
                        ShapeSettings = new FlowStepCustomShapeSettings
                        {
                            BorderColor = new DesignerColor()
                            {
                                Type = ThemeGradientType.SolidColor,
                                ColorName = "#000000"
                            },
                            BackgroundColor = new DesignerColor()
                            {
                                Type = ThemeGradientType.SolidColor,
                                ColorName = "white"
                            },
                            BorderWidth = 0
                        }
                    };
                }
                else if (initialShape == FlowStepShapeType.SimpleTriangleUp)
                {
                    // Same triangle style with triangle_up_simple.svg.
                    return new FlowStepShapeSettings()
                    {
                        HasImage = true,
                        Image = new ImageInfo() { ImageId = "flow step images|triangle_up_simple.svg", ImageType = ImageInfoType.StoredImage },
                        ShapeSettings = new FlowStepCustomShapeSettings
                        {
                            BorderColor = new DesignerColor()
                            {
                                Type = ThemeGradientType.SolidColor,
                                ColorName = "#000000"
                            },
                            BackgroundColor = new DesignerColor()
                            {
                                Type = ThemeGradientType.SolidColor,
                                ColorName = "white"
                            },
                            BorderWidth = 0
                        }
                    };
                }
                else if (initialShape == FlowStepShapeType.SimpleTriangleDown)
                {
                    // Same triangle style with triangle_down.svg.
                    return new FlowStepShapeSettings()
                    {
                        HasImage = true,
                        Image = new ImageInfo() { ImageId = "flow step images|triangle_down.svg", ImageType = ImageInfoType.StoredImage },
                        ShapeSettings = new FlowStepCustomShapeSettings
                        {
                            BorderColor = new DesignerColor()
                            {
                                Type = ThemeGradientType.SolidColor,
                                ColorName = "#000000"
                            },
                            BackgroundColor = new DesignerColor()
                            {
                                Type = ThemeGradientType.SolidColor,
                                ColorName = "white"
                            },
                            BorderWidth = 0
                        }
                    };
                }
                else
                {
                    // Any shape type without a branch above ends here. It is built from FlowStep,
                    // keeps initialShape as its ShapeType, and gets a black border of width 1 on
                    // white at 122 by 122. For example, a value with no branch of its own yields
                    // this square box rather than an image-based shape.
                    return new FlowStepShapeSettings(FlowStep)
                    {
                        ShapeType = initialShape,
                        ShapeSettings = new FlowStepCustomShapeSettings
                        {
                            BorderColor = new DesignerColor()
                            {
                                Type = ThemeGradientType.SolidColor,
                                ColorName = defaultColor
                            },
                            BackgroundColor = new DesignerColor()
                            {
                                Type = ThemeGradientType.SolidColor,
                                ColorName = defaultBackground
                            },
                            BorderWidth = 1
                        },
                        Width = 122,
                        Height = 122
                    };

                }
            }
        }

        /// <summary>
        /// Leaves initialShape at the enum's default value, so DefaultShapeSettings takes whichever
        /// branch matches that value unless the field is set some other way.
        /// </summary>
        public ShapeStep() : base()
        {
        }

        /// <summary>
        /// Appends a __shapeLabelOverride pair holding this.Text to the base's additional data. A
        /// null from the base counts as empty, so the result holds at least that one pair. If the
        /// base returns two pairs, the result has three, with the new one last.
        /// </summary>
        public override DataPair[] GetAdditionalData()
        {
            // The base array is copied into a list because an array's length is fixed. The ??
            // guard matters because the List constructor throws on a null collection.
            return new List<DataPair>(base.GetAdditionalData() ?? Array.Empty<DataPair>()).Also((list) =>
            {
                // Added on every call, so each call produces a new array with exactly one label
                // pair, carrying the value Text has at that moment.
                list.Add(new DataPair("__shapeLabelOverride", this.Text));
            }).ToArray();
        }
    }
}
