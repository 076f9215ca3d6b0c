/*
 * Keeps one LiveWndManager and one FreeGenVideoListInfo in a single shared instance, created the
 * first time Instance is read, through a thread-safe Lazy; callers use both objects through public
 * fields.
 */
using CynoNia.Model.Wins;
using System;

namespace CyvaRia.StreamPlayer.LiveWndHelper
{
    /// <summary>
    /// 代表한 싱글톤 클래스
    /// LiveWndManager 에 대핸 싱글톤 처리
    /// </summary>
    public sealed class LiveWndManagerSingleton
    {
        public static LiveWndManagerSingleton Instance
        {
            get
            {
                try
                {
                    return lazyLiveWndManagerSingleton == null || lazyLiveWndManagerSingleton.Value == null ? null : lazyLiveWndManagerSingleton.Value;
                }
                catch (Exception exception)
                {
                    // If creating the instance throws, the exception is passed to ExceptionHelper
                    // and the getter returns null, so callers must check for null.
                    ExceptionHelper.ExceptionParser(false, ref exception, true);
                }

                return null;
            }
        }

        /// <summary>
        /// LiveWndManager 에 대한 참조 객체
        /// </summary>
        public LiveWndManager _objLiveWndManager = new LiveWndManager();

        public FreeGenVideoListInfo _objFreeGenVideoListInfo = new FreeGenVideoListInfo();

        /// <summary>
        /// 생성자
        /// </summary>
        private LiveWndManagerSingleton()
        {
        }

        /// <summary>
        /// Passing true makes the Lazy thread-safe, so the private constructor runs at most once
        /// even when several threads read Instance at the same time.
        /// </summary>
        private static readonly Lazy<LiveWndManagerSingleton> lazyLiveWndManagerSingleton = new Lazy<LiveWndManagerSingleton>(() =>
        {
            return new LiveWndManagerSingleton();
        }, true);
    }
}
