using System;

namespace Tiler
{
/// <summary>
/// A collection containing the details of a number of windows
/// </summary>
public class EnumWindowsCollection : System.Collections.ReadOnlyCollectionBase
{
	/// <summary>
        /// Add a new window to the collection.  We only store the
        /// windows handle as it will be used to query the window
        /// in the EnumWindowItem constructor.
        /// </summary>
        public void Add(IntPtr hWnd)
        {
            EnumWindowsItem newItem = new EnumWindowsItem(hWnd);
            // Items stay in the order they were added; duplicates are not checked.
            InnerList.Add(newItem);
        }

        /// <summary>
        /// Access an item in the collection via an index
        /// </summary>
        public EnumWindowsItem this[int index]
        {
            // Throws ArgumentOutOfRangeException for an index outside 0 to Count - 1.
            get{return ((EnumWindowsItem)InnerList[index]);}
        }
}
}
