/*
 * Keeps one shared MainWindowModule behind a lazily created singleton, and defines a small pair of
 * video list style and page number. Callers reach the module through Instance, which hands any
 * exception to ExceptionHelper and returns null instead of throwing.
 */
using CynoNia.Model.Wins;
using System;
using CynoNia.Model.WinApi;
using CynoNia.Defines;

namespace EvraVia.ViewsModule
{
    public sealed class MainWindowModuleSingleton
    {
        public static MainWindowModuleSingleton Instance
        {
            get
            {
                try
                { return lazyMainWindowModuleSingleton == null || lazyMainWindowModuleSingleton.Value == null ? null : lazyMainWindowModuleSingleton.Value; }
                catch (Exception oEx)
                { ExceptionHelper.ExceptionParser(false, ref oEx); }
                // Reached only after a caught exception, so callers must check for null.
                return null;
            }
        }
        /// <summary>
        /// The default Lazy mode runs the factory at most once across threads; a factory exception
        /// is cached and rethrown on each Value read.
        /// </summary>
        static readonly Lazy<MainWindowModuleSingleton> lazyMainWindowModuleSingleton = new Lazy<MainWindowModuleSingleton>(() => new MainWindowModuleSingleton());

        public MainWindowModule _objMainWindowModule = new MainWindowModule();

        /// <summary>
        /// 初始化一个工具类
        /// </summary>
        private MainWindowModuleSingleton()
        { }
    }

    public class LiveMaxLocationInfos
    {
        public VideoListStyle _nVideoListStyle;
        public int _nLiveMaxLocationPageNo;
    }
}
