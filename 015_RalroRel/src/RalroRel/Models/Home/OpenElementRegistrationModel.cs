using ZalvoVia.Mvc.Host.Models;

namespace RalroRel.Models.Home
{
    /// <summary>
    /// Base model for Run Elements
    /// </summary>
    public class OpenElementRegistrationModel
    {
        /// <summary>
        /// This is true only when both sizes are non-blank and neither of them parses as a number.
        /// </summary>
        private bool useMaximum;
        /// <summary>
        /// Scratch field used as the out target for every TryParse call.
        /// </summary>
        private double d;
        public double? Height { get; set; }
        public double? Width { get; set; }
        public bool Maximized { get; set; }

        /// <summary>
        /// Window Location
        /// </summary>
        public DisplayLocation DisplayLocation { get; set; }
        /// <summary>
        /// Background
        /// </summary>
        public bool HasBackground { get; set; }
        /// <summary>
        /// Border
        /// </summary>
        public bool HasBorder { get; set; }
        /// <summary>
        /// Chrome
        /// </summary>
        public bool HasChrome { get; set; }
        /// <summary>
        /// Shadow
        /// </summary>
        public bool HasShadow { get; set; }
        /// <summary>
        /// Spacings
        /// </summary>
        public bool HasSpacings { get; set; }
        /// <summary>
        /// Logged in user
        /// </summary>
        public string UserName { get; set; }
        /// <summary>
        /// Slogan text
        /// </summary>
        public string SloganText { get; set; }
        /// <summary>
        /// Theme file path
        /// </summary>
        public string ThemeFilePath { get; set; }
        /// <summary>
        /// Error message to show
        /// </summary>
        public string ErrorMessage { get; set; }
        /// <summary>
        /// Background color
        /// </summary>
        public string BackgroundColor { get; set; }
        /// <summary>
        /// Border width
        /// </summary>
        public int BorderWidth { get; set; }
        /// <summary>
        /// Bordet color
        /// </summary>
        public string BorderColor { get; set; }
        /// <summary>
        /// Box shadow amount
        /// </summary>
        public string BoxShadow { get; set; }
        /// <summary>
        /// Outer margin
        /// </summary>
        public int OuterMargin { get; set; }
        /// <summary>
        /// Inner margin
        /// </summary>
        public int InnererMargin { get; set; }
        /// <summary>
        /// Default title for the Web page
        /// </summary>
        public string DefaultWebPageTitle { get; set; }

        /// <summary>
        /// default constructor
        /// </summary>
        public OpenElementRegistrationModel() { }
        /// <summary>
        /// Constructor showing intialized height and width
        /// This model use null string value to represent the weight or height is not set and we want thee control for itself
        /// or 0 string value to represent that weight or height should be set with a maximum value.
        /// </summary>
        /// <param name="sizeX"></param>
        /// <param name="sizeY"></param>
        public OpenElementRegistrationModel(string sizeX, string sizeY)
        {
            // Maximized is set only when both sizes are present and both fail to parse. For
            // example, "max" and "max" give Maximized = true.
            if (!string.IsNullOrWhiteSpace(sizeY) && !double.TryParse(sizeY, out d) &&
                !string.IsNullOrWhiteSpace(sizeX) && !double.TryParse(sizeX, out d)) //null means not to set and 0 means set max
                this.useMaximum = true;
            // A size that is blank or fails to parse becomes 0. For example, "abc" gives 0 and
            // "300" gives 300.
            var heightvalue = string.IsNullOrWhiteSpace(sizeY) ? 0 : double.TryParse(sizeY, out d) ? d : 0;
            var widthvalue = string.IsNullOrWhiteSpace(sizeX) ? 0 : double.TryParse(sizeX, out d) ? d : 0;
            // A blank size becomes null, meaning not set. Any other value keeps the number parsed
            // above, so "abc" gives 0 rather than null.
            this.Width = string.IsNullOrWhiteSpace(sizeX) ? (double?)null : widthvalue;
            this.Height = string.IsNullOrWhiteSpace(sizeY) ? (double?)null : heightvalue;
            this.Maximized = this.useMaximum;
        }
    }
}
