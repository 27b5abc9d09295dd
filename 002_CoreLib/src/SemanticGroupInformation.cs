/*
 * Adds count data to a MediaCommonInformation entry for semantic grouping. Count and CountString
 * raise notifications only when the value actually changes, and they are stored separately, so
 * setting Count does not update CountString. Grouped and IsSemanticFolderItem raise no
 * notifications.
 */
using Windows.Storage;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;
using System;

namespace CoreLib
{
	internal class SemanticGroupInformation : MediaCommonInformation
	{
		private int _Count = 0;
		private bool _isSemanticFolderItem;
		private string _CountString = String.Empty;

		
		public SemanticGroupInformation()
		{
			
		}

		public int Count
		{
			get { return _Count; }
			set
			{
				if ( _Count != value )
				{
					_Count = value;
                    OnPropertyChanged("Count");
				}
			}
		}

		public string CountString
		{
			get { return _CountString; }
			set
			{
				if ( _CountString != value )
				{
					_CountString = value;
                    OnPropertyChanged("CountString");
				} 
			}
		}

		public bool Grouped
		{
			get;
			set;
		}

		public bool IsSemanticFolderItem
		{
			get { return _isSemanticFolderItem; }
			set { _isSemanticFolderItem = value; }
		}
	}
}
