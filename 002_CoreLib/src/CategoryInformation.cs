/*
 * Pairs a category's display name with the library view type it opens. Both are set in the
 * constructor and can be changed later.
 */
using System;
using MediaLibraryDef = CoreLib.MediaLibraryDef;

namespace CoreLib
{
    public class CategoryInformation
    {
        String sCategoryName;
        public String CategoryName
        {
            get { return sCategoryName; }
            set { sCategoryName = value; }
        }

        private MediaLibraryDef.eViewType viewType;
        public MediaLibraryDef.eViewType ViewType
        {
            get { return viewType; }
            set { viewType = value; }
        }

        public CategoryInformation(MediaLibraryDef.eViewType viewType, String sCategoryName)
        {
            this.viewType = viewType;
            this.sCategoryName = sCategoryName;
        }

        /// <summary>
        /// Read-only alias of CategoryName that reads the same field.
        /// </summary>
        public String Name
        {
            get { return sCategoryName; }
        }
    }
}
