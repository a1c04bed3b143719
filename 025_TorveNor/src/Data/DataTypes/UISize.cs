/*
 * Holds an integer width and height as a data contract, with value equality over both.
 */
using System.Xml.Serialization;
using TorveNor.ServiceLayer.Utilities;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer;

namespace TorveNor.Data.DataTypes
{
    [DataContract]
    public class UISize
    {
        public UISize()
        {
            
        }

		
		[DataMember]
		public	int	Width { get { return width; } set { width = value; } }
	
		[DataMember]
		public	int	Height { get { return height; } set { height = value; } }

		public bool IsEmpty { get { return width == 0 && height == 0; } }

        /// <summary>
        /// A shared 0 by 0 instance; IsEmpty is true for any size of that value, not only for this
        /// one object.
        /// </summary>
        public static UISize Empty = new UISize(0, 0);
		public UISize(int width, int height)
		{
			this.width = width;
			this.height = height;
		}


        public override bool Equals(object obj)
        {
            if(obj == null)
                return false;
            // Any UISize or subclass instance passes, after which only Width and Height are
            // compared.
            if (false == obj is UISize)
                return false;
            return(((UISize)obj).Width == this.Width) && 
                ((UISize)obj).Height == this.Height;
        }

        public override int GetHashCode()
        {
            // The product keeps equal sizes at equal hashes, but 2 x 3 and 3 x 2 both give 6, and
            // any size with a zero side gives 0.
            return width * height;
        }

        public override string ToString()
        {
            // Prints width before height, e.g. "800 x 600".
            return width.ToString() + " x " + height.ToString();
        }

        #region Fields
        private int width;
		private int height;
        #endregion

    }
}
