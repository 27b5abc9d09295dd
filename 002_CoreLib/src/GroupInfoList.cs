/*
 * A list of objects tagged with a group Key, Album, Image and date, so that items sharing them can
 * be shown together as one group.
 */
using System.Collections.Generic;
using CoreLib;

namespace CoreLib
{
    public class GroupInfoList<T> : List<object>
    {
        public object Key { get; set; }
        public object Album { get; set; }
        public Windows.UI.Xaml.Media.ImageSource Image { get; set; }
        public object DateYYMMDD { get; set; }
        /// <summary>
        /// Hides List's struct enumerator and returns it boxed as IEnumerator&lt;object&gt;.
        /// </summary>
        public new IEnumerator<object> GetEnumerator()
        {
            return (IEnumerator<object>)base.GetEnumerator();
        }

    }
}
