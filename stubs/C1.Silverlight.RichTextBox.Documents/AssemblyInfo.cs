// The stand-in's assembly attributes: the box (C1.Silverlight.RichTextBox) maps the model's positions to its view
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("C1.Silverlight.RichTextBox")]
