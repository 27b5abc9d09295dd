/*
 * Describes one library task for a bound view: its name, eTaskType, view type, share scenario and
 * icon. TaskName and Image raise change notifications through BindableBase; TaskType, ViewType and
 * ShareScenerio do not. Name and BtnVisibility are computed from the stored name and task type, so
 * they raise no notifications of their own.
 */
using Windows.Storage;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;
using CoreLib.Common;


namespace CoreLib
{
    public class MediaLibraryTaskInformation : BindableBase
    {
        private string sTaskName;
        private MediaLibraryDef.eTaskType taskType;
        /// <summary>
        /// Public field behind Image; assigning it directly skips the change notification that the
        /// Image setter raises.
        /// </summary>
        public ImageSource _Image;
        private MediaLibraryDef.eViewType viewType = MediaLibraryDef.eViewType.TYPE_MEDIAS_VIEW;
        private MediaLibraryDef.eShareScenerio shareScenerio = MediaLibraryDef.eShareScenerio.Share_None;

        public MediaLibraryTaskInformation( MediaLibraryDef.eTaskType  type,string sTaskName)
        {
            this.sTaskName = sTaskName;
            taskType=type;
        }

        #region Name

        public string TaskName
        {
            get { return sTaskName; }
            set { sTaskName = value;
                OnPropertyChanged("TaskName");
            }
        }
        #endregion Name

        #region Description
        public MediaLibraryDef.eTaskType TaskType
        {
            get { return taskType; }
            set {taskType= value; }
        }

        public MediaLibraryDef.eViewType ViewType
        {
            get { return viewType; }
            set { viewType = value; }
        }

        public MediaLibraryDef.eShareScenerio ShareScenerio
        {
            get { return shareScenerio; }
            set { shareScenerio = value; }
        }
        public ImageSource Image
        {
            get
            {
                return this._Image;
            }
            set
            {
                // Compares by reference, so setting the same ImageSource instance again raises
                // nothing.
                if (this._Image != value)
                {
                    this._Image = value;
                    OnPropertyChanged("Image");
                }
            }
        }
        /// <summary>
        /// Read-only alias of TaskName; a TaskName change raises only "TaskName", not "Name".
        /// </summary>
        public string Name
        {
            get { return this.sTaskName; }
        }

        /// <summary>
        /// Goes through the Image setter, so each call creates a new BitmapImage and therefore
        /// always notifies.
        /// </summary>
        public void SetImage(System.Uri baseUri, string path)
        {
            Image = new BitmapImage(new System.Uri(baseUri, path ));
        }

        /// <summary>
        /// Collapsed only for TYPE_ALL. Changing TaskType later does not notify bindings of this
        /// value.
        /// </summary>
        public Visibility BtnVisibility
        { 
            get{
                if (taskType == MediaLibraryDef.eTaskType.TYPE_ALL)
                    return Visibility.Collapsed;
                else
                    return Visibility.Visible;
                
            } 
        }
        #endregion Description
    }

  

}
