namespace TorveNor.Design.Form
{
    /// <summary>
    /// This class holds the information that is needed to be passed to the Image Factory in order
    /// to properly create Images out of the information.  Basically, its a way of wrapping the DefaultImage
    /// and the HoveredImage.
    /// </summary>
    public class FormControlImageInfo
    {
        /// <summary>
        /// Both values are passed through as given; nothing here checks that either is set or that
        /// they differ.
        /// </summary>
        public string DefaultImage { get; set; }
        public string HoveredImage { get; set; }
    }
}
