/*
 * Records audio to local files for voice debugging, but only while the voice debug log privilege
 * is on. Raw PCM bytes go to a .pcm file opened by the constructor, and audio in a given wave
 * format goes to a .wav file opened by InitWaveWritter. Each public method and InitPCMWritter
 * rechecks the privilege and returns at once when it is off; the writers then stay null, and the
 * write methods skip silently. Callers construct, call InitWaveWritter once the format is known,
 * write chunks, then call DisposeAudioLocalRecorder. Exceptions are passed to ExceptionHelper
 * rather than thrown.
 */
using System;
using System.IO;
using CynoNia.Defines;
using CynoNia.Model.Log;
using CynoNia.Model.Wins;
using NAudio.Wave;

namespace CyvaRia.StreamPlayer.Audio
{
    public class AudioLocalRecorder
    {
        /// <summary>
        /// Opened only by InitWaveWritter; WriteWave does nothing while it is null.
        /// </summary>
        private WaveFileWriter _waveFileWriter;
        /// <summary>
        /// Target of WritePCM; it stays null when the privilege was off at construction or the file
        /// stream could not be created.
        /// </summary>
        private FileStream _objPCMFileStream;
        private StreamWriter _objPCMStreamWriter;
        /// <summary>
        /// Construction
        /// </summary>
        /// <param name="sPCMHeadName"></param>
        public AudioLocalRecorder(string sPCMHeadName)
        {
            this._sWaveFileName = string.Empty;
            this._sPCMFileName = string.Empty;

            try
            {
                this.InitPCMWritter(sPCMHeadName);
            }
            catch (Exception ex)
            {
                // Failures are logged, not thrown, so construction always completes; if the file
                // stream was not created, it stays null and WritePCM becomes a no-op.
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private string _sWaveFileName;
        private string _sPCMFileName;

        /// <summary>
        /// Initial Wave Writter
        /// </summary>
        /// <param name="objWaveFormat"></param>
        public void InitWaveWritter(WaveFormat objWaveFormat)
        {
            try
            {
                if (!LogHelper.CheckIsDebugPrivilege(LogWriteFilter._nWriteVoiceDebugLog))
                {
                    return;
                }
              
                // The name is the application path, then the local time to the second (two
                // underscores between date and time), then .wav. The path is joined with no
                // separator, so it must already end with one, and two calls within the same second
                // produce the same name.
                this._sWaveFileName = GlobalDefines._sAppPath + DateTime.Now.ToString("yyyy-MM-dd__HH_mm_ss") + ".wav";
                this._waveFileWriter = new WaveFileWriter(this._sWaveFileName, objWaveFormat);
                
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        /// <summary>
        /// Initial PCM Stream writer
        /// </summary>
        /// <param name="sPCMHeadName"></param>
        private void InitPCMWritter(string sPCMHeadName)
        {
            try
            {
                if (!LogHelper.CheckIsDebugPrivilege(LogWriteFilter._nWriteVoiceDebugLog))
                {
                    return;
                }
                
                this._sPCMFileName = GlobalDefines._sAppPath +
                                        sPCMHeadName + "_" +
                                        DateTime.Now.ToString("yyyy-MM-dd__HH_mm_ss") + ".pcm";
                // FileMode.Create replaces any existing file with the same name, for example one
                // from an earlier recorder created in the same second with the same prefix.
                this._objPCMFileStream = new FileStream(this._sPCMFileName, FileMode.Create);
                this._objPCMStreamWriter = new StreamWriter(this._objPCMFileStream);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        /// <summary>
        /// Write wave stream
        /// </summary>
        /// <param name="byteWave"></param>
        public void WriteWave(ref byte[] byteWave)
        {
            try
            {
                if (!LogHelper.CheckIsDebugPrivilege(LogWriteFilter._nWriteVoiceDebugLog))
                {
                    return;
                }
                
                if (this._waveFileWriter == null)
                {
                    return;
                }
                
                this._waveFileWriter.Write(byteWave, 0, byteWave.Length);
                // Flushing after every chunk pushes the data written so far to disk rather than
                // leaving it buffered until disposal.
                this._waveFileWriter.Flush();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        /// <summary>
        /// Write PCM Stream
        /// </summary>
        /// <param name="bytePCM"></param>
        public void WritePCM(ref byte[] bytePCM)
        {
            try
            {
                if (!LogHelper.CheckIsDebugPrivilege(LogWriteFilter._nWriteVoiceDebugLog))
                {
                    return;
                }
                
                if (this._objPCMFileStream == null)
                {
                    return;
                }
                
                // Bytes go straight to the FileStream with no header, so the .pcm file holds only
                // the raw samples in the order they arrived.
                this._objPCMFileStream.Write(bytePCM, 0, bytePCM.Length);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        /// <summary>
        /// Dispose Audio Local Recorder
        /// </summary>
        public void DisposeAudioLocalRecorder()
        {
            try
            {
                if (!LogHelper.CheckIsDebugPrivilege(LogWriteFilter._nWriteVoiceDebugLog))
                {
                    return;
                }
                
                if (this._waveFileWriter != null)
                {
                    // Each writer is set to null after disposal, so a repeated call skips it and
                    // later write calls return early instead of touching a closed writer.
                    this._waveFileWriter.Close();
                    this._waveFileWriter.Dispose();
                    this._waveFileWriter = null;
                }

                if (this._objPCMStreamWriter != null)
                {
                    // The StreamWriter wraps the FileStream, so it is closed first, before the
                    // stream beneath it.
                    this._objPCMStreamWriter.Close();
                    this._objPCMStreamWriter.Dispose();
                    this._objPCMStreamWriter = null;
                }

                if (this._objPCMFileStream != null)
                {
                    this._objPCMFileStream.Close();
                    this._objPCMFileStream.Dispose();
                    this._objPCMFileStream = null;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
    }
}
