namespace Welnotec.Components
{
    /// <summary>
    /// What the image picker shows for one item: its label and its image (an image url or the
    /// id of a file the picker serves).
    /// </summary>
    public class SilverImagePickerImageInfo
    {
        public SilverImagePickerImageInfo(string label, string image)
        {
            this.Label = label;
            this.Image = image;
        }

        public string Label { get; set; }

        public string Image { get; set; }
    }
}
