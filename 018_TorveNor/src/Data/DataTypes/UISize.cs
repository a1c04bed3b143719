/*
 * A serializable pair of integer width and height, where a zero-by-zero size counts as empty.
 */
using System.Runtime.Serialization;

namespace TorveNor.Data.DataTypes
{
    [DataContract]
    public struct UISize
    {
        //Msut implement setter/getters becuase some serialization/deserialization
        // protocols do not support writing directly to fields
        private int width;
        [DataMember]
        public int Width
        {
            get { return width; }
            set { width = value; }
            
        }

        private int height;
        [DataMember]
        public int Height
        {
            get { return height; }
            set { height = value; }
        }

        public bool IsEmpty
        {
            // Empty means both sides are zero, so a 0 x 5 size is not empty.
            get { return this.width == 0 && this.height == 0; }
        }

        public UISize(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            if(!(obj is UISize))
                return false;
            // Only another boxed UISize can be equal; null or any other type gives false.
            return ((UISize)obj).Width == this.Width && ((UISize)obj).Height == this.Height;
        }

        public override int GetHashCode()
        {
            // Using the product means different sizes can share a hash: 2 x 3 and 3 x 2 both give
            // 6, and any size with a zero side gives 0. Equals still tells these sizes apart.
            return this.width * this.height;
        }

        public override string ToString()
        {
            return width + " x " + height;
        }

        public static UISize Empty = new UISize(0,0);
    }
}
