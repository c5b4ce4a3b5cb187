/*
 * Device controls: rotate the screen, enter or leave full screen, read volume as an integer, and a
 * font call.
 */
using Lorrorix.Common;

namespace Lorrorix.Services
{
    public interface IDeviceService
    {
        void RotateTo(RotationType type);

        void EnterFullScreen();
        void ExitFullScreen();
        int GetVolume();
        void GetFonts();
    }
}
