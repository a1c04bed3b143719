using System;

namespace TorveNor.Design.Properties.Attributes
{
    /// <summary>
    /// Bit flags, so folders combine. Shared is left out of DefaultShow, which is 1+2+4+8+16+64 =
    /// 95. DefaultExpand is 2+4+16 = 22, and every flag in it is also in DefaultShow.
    /// </summary>
    [Flags]
    public enum PickerFolders
    {
		/// <summary>
		/// None of the system folders show
		/// </summary>
	    None=0,
		/// <summary>
		/// Shows the "Recent" folder
		/// </summary>
        Recent=1<<0,
		/// <summary>
		/// Show the "Favorites" folder
		/// </summary>
        Favorites=1<<1,
		/// <summary>
		/// Show the root folder
		/// </summary>
        Root=1<<2,
		/// <summary>
		/// Show the parent folder
		/// </summary>
        Parent = 1 << 3,
		/// <summary>
		/// Show the current folder
		/// </summary>
        Current=1<<4,
		/// <summary>
		/// Show the shared folder
		/// </summary>
        Shared=1<<5,
		/// <summary>
		/// Show the All folder
		/// </summary>
        All=1<<6,
		/// <summary>
		/// Show the folder of elements defined in code
		/// </summary>
        Code=1<<7,
		/// <summary>
		/// The defaul show flags
		/// </summary>
        DefaultShow=Recent | Favorites | Root | Parent | Current | All,
		/// <summary>
		/// The default expanded folders
		/// </summary>
        DefaultExpand=Favorites | Root | Current
    }
}
