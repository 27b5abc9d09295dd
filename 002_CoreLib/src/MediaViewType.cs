/*
 * Pairs a task type with a view type in one small value, with both set through the constructor.
 */
namespace CoreLib
{
    using static MediaLibraryDef;

    public struct MediaViewType
    {
        public eTaskType tasktype;
        public eViewType viewtype;

        public MediaViewType(eTaskType _tasktype, eViewType _viewtype)
        {
            tasktype = _tasktype;
            viewtype = _viewtype;
        }
    }
}
