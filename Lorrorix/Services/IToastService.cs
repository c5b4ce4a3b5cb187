/*
 * Shows a transient message whose duration is short or long, chosen from ToastLengthType.
 */
using Lorrorix.Common;

namespace Lorrorix.Services
{
    public interface IToastService
    {
        void Show(string message, ToastLengthType length);
    }
}
