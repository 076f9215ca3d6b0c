/*
 * Captures audio from input device 0 as 8 kHz, 16-bit mono PCM through one static WaveIn and hands
 * it to one registered callback in chunks of exactly 960 bytes. Init and dispose are serialized by
 * a mutex with a 5-second wait. A repeated init while capture runs only swaps the callback.
 * OnDataAvailable, raised by NAudio with each recorded buffer, prepends any leftover shorter than
 * 960 bytes from the previous buffer, slices the result into 960-byte pieces, and keeps the final
 * partial piece in a static buffer for next time.
 */
using System;
using System.Linq;
using System.Threading;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using NAudio.Wave;
namespace CyvaRia.StreamPlayer.Audio
{
    public class WaveInHelper
    {
        private static WaveIn _objWaveIn = null;
        /// <summary>
        /// Shared between callbacks. It holds the last chunk sliced, and a remainder shorter than
        /// 960 bytes is carried into the next buffer. DisposeWaveIn does not clear it.
        /// </summary>
        private static byte[] _byteWaveInData = null;
        /// <summary>
        /// The single consumer; IniteWaveIn replaces it on every call, even when capture is already
        /// running.
        /// </summary>
        private static WaveInDataAvailableFun _WaveInDataFun = null;
        private static Mutex _objLockMutex = new Mutex();

        /// <summary>
        /// Inite Wave In
        /// </summary>
        /// <param name="WaveInDataFun"></param>
        /// <returns></returns>
        public static bool IniteWaveIn(WaveInDataAvailableFun WaveInDataFun)
        {
            try
            {
                using (MutexHelper objMutexHelper = new MutexHelper(ref _objLockMutex))
                {
                    // If the mutex is not obtained within 5 seconds, the call returns false and
                    // changes nothing.
                    if (!objMutexHelper.WaitOne(5000))
                    {
                        return false;
                    }

                    _WaveInDataFun = WaveInDataFun;
                    if (_objWaveIn != null)
                    {
                        return true;
                    }

                    // 8000 Hz, 16-bit, mono gives 16000 bytes per second, so one 960-byte chunk
                    // holds 60 ms of audio.
                    WaveFormat objWaveFormat = new WaveFormat(8000, 16, 1);
                    _objWaveIn = new WaveIn
                    {
                        DeviceNumber = 0
                    };

                    // The handler is attached only when a new WaveIn is created, so repeated init
                    // calls do not subscribe twice.
                    _objWaveIn.DataAvailable += new EventHandler<WaveInEventArgs>(OnDataAvailable);
                    _objWaveIn.WaveFormat = objWaveFormat;
                    _objWaveIn.StartRecording();
                }

                return true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return false;
        }
        /// <summary>
        /// Dispose Wave In
        /// </summary>
        /// <returns></returns>
        public static bool DisposeWaveIn()
        {
            try
            {
                using (MutexHelper objMutexHelper = new MutexHelper(ref _objLockMutex))
                {
                    if (!objMutexHelper.WaitOne(5000))
                    {
                        return false;
                    }

                    if (_objWaveIn != null)
                    {
                        _objWaveIn.Dispose();
                        _objWaveIn = null;
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return false;
        }

        /// <summary>
        /// On Data Available
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void OnDataAvailable(object sender, WaveInEventArgs e)
        {
            try
            {
                if (e.Buffer == null || e.BytesRecorded <= 0)
                {
                    return;
                }
                
                // Buffers are dropped when capture has been disposed, the format is not PCM, or no
                // callback is set.
                if (_objWaveIn == null || _objWaveIn.WaveFormat.Encoding != WaveFormatEncoding.Pcm || _WaveInDataFun == null)
                {
                    return;
                }

                int i = 0, nCurLen = 0;
                byte[] byCacheData = e.Buffer.Take(e.BytesRecorded).ToArray();
                if (StringHelper.IsEmpty(ref byCacheData))
                {
                    return;
                }

                // Example: 200 leftover bytes plus a 1600-byte buffer give 1800 bytes. One
                // 960-byte chunk is delivered and the remaining 840 bytes are kept for the next
                // buffer.
                if (_byteWaveInData != null && _byteWaveInData.Length < 960 && _byteWaveInData.Length != 0)
                {
                    byte[] byPreviewCacheData = _byteWaveInData;
                    byPreviewCacheData = byPreviewCacheData.Concat(byCacheData).ToArray();
                    byCacheData = byPreviewCacheData;
                }
                
                i = 0;
                while (i < byCacheData.Length)
                {
                    try
                    {
                        nCurLen = byCacheData.Length - i;
                        nCurLen = nCurLen > 960 ? 960 : nCurLen;
                        _byteWaveInData = byCacheData.Skip(i).Take(nCurLen).ToArray();
                        // A short tail is stored in the static field and not delivered. A tail of
                        // exactly 960 bytes is delivered like any full chunk and is not carried
                        // over.
                        if (nCurLen < 960)
                        {
                            break;
                        }

                        i += nCurLen;
                        // Each chunk is a fresh array. The callback receives the static field by
                        // ref, and the next pass replaces that field.
                        _WaveInDataFun?.Invoke(ref _byteWaveInData);
                    }
                    catch (Exception ex1)
                    {
                        // The offset has already advanced, so a chunk whose callback throws is not
                        // retried and the loop goes on with the next one.
                        ExceptionHelper.ExceptionParser(false, ref ex1, true);
                    }
                }
                
                
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
    }
}
