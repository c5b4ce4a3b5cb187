/*
 * Calls the Xamarin Community Toolkit initialiser XCT.Init when CallInit is invoked on an
 * instance.
 */
using Android.Runtime;
using Java.Lang;
using Xamarin.CommunityToolkit.Helpers;

namespace Xamarin.CommunityToolkit.Initializer
{
    internal sealed class XCTInitCaller
    {
        public void CallInit()
        {
            
            XCT.Init();
        }
    }
}
