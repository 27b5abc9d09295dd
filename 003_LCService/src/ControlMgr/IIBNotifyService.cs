/*
 * Declares update, callback-message notification and clear-up operations for a notifier.
 */
using LCService.Wcf.Contract;
namespace LCService.ControlMgr
{
    public interface IIbNotifyService
    {
        void Update(bool updateOutput);
        void AddNotify(CallbackMessage cm);
        void ClearUp();
    }
}
