/*
 * Describes a media group by its name, count, count text, grouped flag and sub-container.
 */
namespace CoreLib
{
    public interface IMediaGroupInfo
    {
        int Count { get; set; }
        string CountString { get; set; }
        bool Grouped { get; set; }
        DataContainer SubDataContainer { get; set; }
        string GroupName { get; set; }
    }
}
