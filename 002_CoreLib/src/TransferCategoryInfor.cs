/*
 * Pairs a transfer category's display name with its transfer type. Both are set by the constructor
 * and can be changed later.
 */
using System;

namespace CoreLib
{
    public class TransferCategoryInfor
    {
        String sCategoryName;
        public String CategoryName
        {
            get { return sCategoryName; }
            set { sCategoryName = value; }
        }

        private MediaLibraryDef.eTransferType transferType;
        public MediaLibraryDef.eTransferType TransferType
        {
            get { return transferType; }
            set { transferType = value; }
        }

        public TransferCategoryInfor(MediaLibraryDef.eTransferType transferType, String sCategoryName)
        {
            this.transferType = transferType;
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
