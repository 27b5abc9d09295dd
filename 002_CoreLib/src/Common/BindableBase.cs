/*
 * Supplies change notification for bindable view-model items. Properties that call
 * OnPropertyChanged raise PropertyChanged with their own name. SetProperty compares, stores and
 * notifies in one step for derived classes. It also holds layout and display state that each
 * derived item inherits: grid spans, a display-type tag, a press duration, a border visibility, a
 * message and a handled flag. Some setters notify on every assignment and some only on change.
 * DisplayUIType and IsHandled never notify, so a binding on either reads only the value present
 * when it first evaluates.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Windows.UI.Xaml;
using Windows.Foundation.Metadata;


namespace CoreLib.Common
{
    [WebHostHidden]
    public abstract class BindableBase : INotifyPropertyChanged
    {
        #region Properties
        /// <summary>
        /// Values count up from DeviceInfor_type, so QuickStart_type is 2 and Normal_type is 15.
        /// The last three members are aliases that share the numbers of the members they name. A
        /// stored value therefore cannot tell DisplayListUI from Contacts_type, and one switch
        /// cannot list both as cases.
        /// </summary>
        public enum eDisplayUIType
        {
            Devices_type = 0,
            DeviceInfor_type = 1,
            QuickStart_type,
            Contacts_type,
            Messages_type,
            CameraRoll_type,
            Transfer_type,
            Photos_type,
            Video_type,
            Music_type,
            All_type,
            Doc_type,
            TV_type,
            NoItemWarning_type,
            Unknown_type,
            Normal_type,
            // The names the WPF program gives the same values: its contact list, call-log list and message groups.
            DisplayListUI = Contacts_type,
            COMMONUI_TYPE_LIST = QuickStart_type,
            Contact = Messages_type
        }
        /// <summary>
        /// The span defaults to one cell. The setter raises UIColumnSpan even when the new value
        /// equals the old one; UIRowSpan below behaves the same way.
        /// </summary>
        int _col_span = 1;

        public int UIColumnSpan
        {
            get { return _col_span; }
            set
            {
                _col_span = value;
                OnPropertyChanged("UIColumnSpan");
            }
        }
        int _row_span = 1;
        public int UIRowSpan
        {
            get { return _row_span; }
            set
            {
                _row_span = value;
                OnPropertyChanged("UIRowSpan");
            }
        }
        eDisplayUIType _DisplayUIType = eDisplayUIType.Unknown_type;
        public eDisplayUIType DisplayUIType
        {
            get { return _DisplayUIType; }
            set{_DisplayUIType = value;}
        }
        private object _BaseItem;
        public object BaseItem
        {
            get
            {
                return _BaseItem;
            }
            set
            {
                if (_BaseItem != value)
                {
                    _BaseItem = value;
                    OnPropertyChanged("BaseItem");
                }
            }
        }
        /// <summary>
        /// Defaults to one second, because the TimeSpan arguments are days, hours, minutes and
        /// seconds.
        /// </summary>
        private Duration _PressDuration = new Duration(new TimeSpan(0, 0, 0, 1));
        public Duration PressDuration
        {
            get { return this._PressDuration; }
            set
            {
                if (this._PressDuration != value)
                {
                    this._PressDuration = value;
                    this.OnPropertyChanged("PressDuration");
                }
            }
        }

        /// <summary>
        /// Left at the enum default, which is Visibility.Visible.
        /// </summary>
        private Visibility _VisualStateBorderVisibility;
        public Visibility VisualStateBorderVisibility
        {
            get { return this._VisualStateBorderVisibility; }
            set
            {
                if (this._VisualStateBorderVisibility != value)
                {
                    this._VisualStateBorderVisibility = value;
                    this.OnPropertyChanged("VisualStateBorderVisibility");
                }
            }
        }

        private string _Message;
        public string Message
        {
            get { return this._Message; }
            set
            {
                if (this._Message != value)
                {
                    this._Message = value;
                    this.OnPropertyChanged("Message");
                }
            }
        }

        /// <summary>
        /// Starts true, and the setter raises no PropertyChanged.
        /// </summary>
        private bool _IsHandled = true;
        public bool IsHandled
        {
            get { return this._IsHandled; }
            set { this._IsHandled = value; }
        }
        #endregion

        #region Events and Methods

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 与property绑定的数据源发生改变后，触发此事件，通知数据的接收方去update。
        /// </summary>
        /// <remarks> 事件的触发必须与具体的属性绑定，并且在代码中，所有对属性的赋值，都要经过set方法的检查，赋值后
        /// 触发改变事件。</remarks>
        ///<param name="propertyName">发生改变的property的名字，由编译器直接提供</param>
        protected void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            // The handler is copied into a local first, so a subscriber removed between the null
            // check and the call cannot cause a call on null.
            var eventHandler = this.PropertyChanged;
            if (eventHandler != null)
            {
                eventHandler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// 给一个变量赋值，如果值与原值不一样，触发数据发生改变的事件。
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="storage">要被赋值的变量</param>
        /// <param name="value">新的值</param>
        /// <param name="propertyName">被赋值变量绑定的property的名字，由调用者提供，编译器可以在必要时直接提供。</param>
        /// <returns>是否发生了改变</returns>
        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName]string propertyName = null)
        {
            // object.Equals treats two nulls as equal and compares boxed value types by value.
            // Assigning an equal value therefore returns false and raises nothing; for example,
            // storing 3 over 3 leaves listeners untouched.
            if (object.Equals(storage, value)) return false;

            storage = value;
            this.OnPropertyChanged(propertyName);
            return true;
        }

        #endregion
    }
}
