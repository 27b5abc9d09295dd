/*
 * Compares media and storage objects for equality under one IEqualityComparer<object>, and the
 * ComparerType passed to the constructor chooses the rule. Each Equals call casts both arguments
 * to the type its mode expects and compares identifying fields such as Path, Name or
 * FolderRelativeId. Two modes also count their matches on the objects themselves.
 */
using System;
using System.Collections.Generic;
using Windows.Storage;

namespace CoreLib
{
    public class CommomInforEqualityComparer : IEqualityComparer<object>
    {
        private ComparerType compareType;
        public CommomInforEqualityComparer(ComparerType type)
        {
            this.compareType = type;
        }

        public bool Equals(Object b1, Object b2)
        {
            // Set true only when the active mode finds a match, and returned as the result; a mode
            // with no case returns false.
            bool isDiff = false;
            switch (compareType)
            {
                case ComparerType.MediaCommonCompare:
                    // If either argument is null there is no match, even when both are null.
                    if (((MediaCommonInformation)b1) == null || ((MediaCommonInformation)b2) == null)
                        isDiff = false;
                    else if (((MediaCommonInformation)b1).Path == ((MediaCommonInformation)b2).Path && ((MediaCommonInformation)b1).Name == ((MediaCommonInformation)b2).Name)
                        isDiff = true;
                    else
                        isDiff = false;
                    break;
                case ComparerType.MediaGroupCompare:
                    // A match needs a non-empty FolderRelativeId on b1, so two groups that both
                    // lack one never match.
                    if (((AudioGroupInformation)b1) == null || ((AudioGroupInformation)b2) == null)
                        isDiff = false;
                    else if (!string.IsNullOrEmpty(((AudioGroupInformation)b1).FolderRelativeId) && ((AudioGroupInformation)b1).FolderRelativeId == ((AudioGroupInformation)b2).FolderRelativeId)
                        isDiff = true;
                    else
                        isDiff = false;
                    break;
                case ComparerType.StorageFileCompare:
                    if (((StorageFile)b1) == null || ((StorageFile)b2) == null)
                        isDiff = false;
                    else if (((StorageFile)b1).Path == ((StorageFile)b2).Path)
                        isDiff = true;
                    else
                        isDiff = false;
                    break;
                case ComparerType.AlbumFolderCompare:
                    if (((StorageFolder)b1) == null || ((StorageFolder)b2) == null)
                        isDiff = false;
                    else if (((StorageFolder)b1).FolderRelativeId == ((StorageFolder)b2).FolderRelativeId)
                        isDiff = true;
                    else
                        isDiff = false;
                    break;
                case ComparerType.IStorageItemCompare:
                   // && binds tighter than ||, so the pair matches if it is the same instance, or
                   // if Path and Name are both equal; the same Path with a different Name does not
                   // match.
                   if (((IStorageItem)b1) == null || ((IStorageItem)b2) == null)
                        isDiff = false;
                   else if ((b1 == b2) || (((IStorageItem)b1).Path == ((IStorageItem)b2).Path) && ((IStorageItem)b1).Name == ((IStorageItem)b2).Name)
                        isDiff = true;
                    else
                        isDiff = false;
                    break;
                case ComparerType.SemanticDateItemCompare:
                    // On a match, Count on both objects goes up by one, so it grows with each pair
                    // found equal.
                    if(((SemanticGroupInformation)b1).DateModified.ToFileTime() == ((SemanticGroupInformation)b2).DateModified.ToFileTime())
                    {
                        isDiff = true;
                        ((SemanticGroupInformation)b1).Count++;
                        ((SemanticGroupInformation)b2).Count++;
                    }
                    break;
                case ComparerType.SemanticLittleItemCompare:
                    // Counts the same way as the date mode, but matches on equal Name.
                    if (((SemanticGroupInformation)b1).Name == ((SemanticGroupInformation)b2).Name)
                    {
                        isDiff = true;
                        ((SemanticGroupInformation)b1).Count++;
                        ((SemanticGroupInformation)b2).Count++;
                    }
                    break;
               
            }
            return isDiff;
        }

        public int GetHashCode(Object bx)
        {
            // Every object gets the same hash, so hashed collections decide every match through
            // Equals.
            return 0;
        }
    }
}
