using System;
using System.Threading;
using CynoNia.Model.Log;
using CynoNia.Model.Wins;

namespace CynoNia.Model.WinApi
{
    /// <summary>
    /// Holds a mutex for a using block: WaitOne takes it within the given milliseconds, dispose
    /// releases it when it was taken.
    /// </summary>
    public sealed class MutexHelper : IDisposable
    {
        private readonly Mutex _objMutex;
        private bool _bIsOwned;

        public MutexHelper(ref Mutex objMutex)
        {
            _objMutex = objMutex;
        }

        /// <summary>
        /// Waits at most nMillSecs for the mutex; true when it is held.
        /// </summary>
        public bool WaitOne(int nMillSecs)
        {
            try
            {
                if (_bIsOwned)
                {
                    return true;
                }
                _bIsOwned = _objMutex != null && _objMutex.WaitOne(nMillSecs);
            }
            catch (AbandonedMutexException)
            {
                // The last owner ended without releasing it; the wait still took ownership.
                _bIsOwned = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return _bIsOwned;
        }

        public void Dispose()
        {
            try
            {
                if (_bIsOwned)
                {
                    _bIsOwned = false;
                    _objMutex.ReleaseMutex();
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
    }

    /// <summary>
    /// Holds the write lock of a ReaderWriterLockSlim for a using block, waiting at most the given
    /// milliseconds (no limit when none is given); _bHasEnterLock tells whether it was taken.
    /// </summary>
    public sealed class ReaderWriterLockSlimWriter : IDisposable
    {
        private readonly ReaderWriterLockSlim _objLock;

        public bool _bHasEnterLock { get; private set; }

        public ReaderWriterLockSlimWriter(ref ReaderWriterLockSlim objLock, int nTimeoutMillSecs = Timeout.Infinite)
        {
            _objLock = objLock;
            try
            {
                _bHasEnterLock = _objLock != null && _objLock.TryEnterWriteLock(nTimeoutMillSecs);
                if (!_bHasEnterLock)
                {
                    LogHelper.WriteLog("Write lock not taken within " + nTimeoutMillSecs + " ms");
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        public void Dispose()
        {
            try
            {
                if (_bHasEnterLock)
                {
                    _bHasEnterLock = false;
                    _objLock.ExitWriteLock();
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
    }

    /// <summary>
    /// Holds the read lock of a ReaderWriterLockSlim for a using block, waiting at most the given
    /// milliseconds (no limit when none is given); _bHasEnterLock tells whether it was taken.
    /// </summary>
    public sealed class ReaderWriterLockSlimReader : IDisposable
    {
        private readonly ReaderWriterLockSlim _objLock;

        public bool _bHasEnterLock { get; private set; }

        public ReaderWriterLockSlimReader(ref ReaderWriterLockSlim objLock, int nTimeoutMillSecs = Timeout.Infinite)
        {
            _objLock = objLock;
            try
            {
                _bHasEnterLock = _objLock != null && _objLock.TryEnterReadLock(nTimeoutMillSecs);
                if (!_bHasEnterLock)
                {
                    LogHelper.WriteLog("Read lock not taken within " + nTimeoutMillSecs + " ms");
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        public void Dispose()
        {
            try
            {
                if (_bHasEnterLock)
                {
                    _bHasEnterLock = false;
                    _objLock.ExitReadLock();
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
    }

    /// <summary>
    /// Copies the public readable properties of a TIn into a new TOut, by name, where the types
    /// fit (a shallow copy).
    /// </summary>
    public static class ObjPropertyHelper<TIn, TOut> where TOut : new()
    {
        public static TOut TranslateObject(TIn objSource)
        {
            TOut objDst = new TOut();
            try
            {
                if (objSource == null)
                {
                    return objDst;
                }
                foreach (var objDstProp in typeof(TOut).GetProperties())
                {
                    if (!objDstProp.CanWrite || objDstProp.GetIndexParameters().Length > 0)
                    {
                        continue;
                    }
                    var objSrcProp = typeof(TIn).GetProperty(objDstProp.Name);
                    if (objSrcProp == null || !objSrcProp.CanRead || objSrcProp.GetIndexParameters().Length > 0
                        || !objDstProp.PropertyType.IsAssignableFrom(objSrcProp.PropertyType))
                    {
                        continue;
                    }
                    objDstProp.SetValue(objDst, objSrcProp.GetValue(objSource));
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return objDst;
        }
    }
}
