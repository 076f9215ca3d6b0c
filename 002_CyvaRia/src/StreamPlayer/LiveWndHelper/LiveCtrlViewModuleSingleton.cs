/*
 * Holds one process-wide LiveCtrlViewModule behind a lazily created singleton. The first read of
 * Instance builds the wrapper, whose field initializer creates the module, and later reads return
 * that same object. If construction throws, the exception goes to ExceptionHelper and Instance
 * yields null.
 */
using CynoNia.Model.Wins;
using System;

namespace CyvaRia.StreamPlayer.LiveWndHelper
{
    public sealed class LiveCtrlViewModuleSingleton
    {
        private static readonly Lazy<LiveCtrlViewModuleSingleton> lazyLiveCtrlViewModuleSingleton = new Lazy<LiveCtrlViewModuleSingleton>(() => 
        {
            return new LiveCtrlViewModuleSingleton();
        });

        public static LiveCtrlViewModuleSingleton Instance
        {
            get
            {
                try
                {
                    // Lazy runs the factory only once and caches a thrown exception, so after a
                    // failed build every later read also lands in the catch and returns null.
                    return lazyLiveCtrlViewModuleSingleton != null && lazyLiveCtrlViewModuleSingleton.Value != null ?
                    lazyLiveCtrlViewModuleSingleton.Value : null;
                }
                catch (Exception e)
                {
                    ExceptionHelper.ExceptionParser(false, ref e);
                }
                return null;
            }
        }

        public LiveCtrlViewModule _objLiveCtrlViewModule = new LiveCtrlViewModule();

        private LiveCtrlViewModuleSingleton()
        {

        }
    }
}
