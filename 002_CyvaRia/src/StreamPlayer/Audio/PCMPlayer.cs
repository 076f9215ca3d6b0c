/*
 * Speaks a text through the system speech synthesizer and then plays an audio file, all on a
 * background task started by the constructor, so construction returns at once. The file plays only
 * if its path was non-empty and the file existed at construction time. It is opened with
 * WaveFileReader, so it must be a RIFF wave file whatever its extension. AppendTextToSpeech speaks
 * more text on a task of its own. No ordering is kept between that task and the constructor's
 * task, so the two can overlap.
 */
using System;
using System.IO;
using System.Speech.Synthesis;
using System.Threading;
using System.Threading.Tasks;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using NAudio.Wave;

namespace CyvaRia.StreamPlayer.Audio
{
    public class PCMPlayer
    {
        private string _sTextToSpeech;
        private string _sAppendTextToSpeech;
        /// <summary>
        /// True only when the constructor received a non-empty path to an existing file; playback
        /// is skipped otherwise.
        /// </summary>
        private bool _bIsAvailableFile;
        private string _sPCMFileFullPath;
        /// <summary>
        /// Construction
        /// </summary>
        /// <param name="sPCMFileFullPath"></param>
        /// <param name="sTextToSpeech"></param>
        public PCMPlayer(string sPCMFileFullPath, string sTextToSpeech)
        {
            this._sTextToSpeech = string.Empty;
            this._sAppendTextToSpeech = string.Empty;
            this._sPCMFileFullPath = string.Empty;

            try
            {
                this._sTextToSpeech = sTextToSpeech;
                if (!StringHelper.IsEmpty(ref sPCMFileFullPath) && File.Exists(sPCMFileFullPath))
                {
                    this._bIsAvailableFile = true;
                    this._sPCMFileFullPath = sPCMFileFullPath;
                }

                // Speech and playback run on a thread-pool task so the constructor does not block.
                // The out flag is always set to false and is discarded.
                Task.Factory.StartNew(() =>
                {
                    HandlePlayAudioSync(out bool _);
                });
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        /// <summary>
        /// Append Text To Speech 
        /// </summary>
        /// <param name="sTextToSpeech"></param>
        public void AppendTextToSpeech(string sTextToSpeech)
        {
            try
            {
                // The task reads this field when it runs, not when it is started. Two calls in
                // quick succession can therefore both speak the newer text.
                this._sAppendTextToSpeech = sTextToSpeech;
                Task.Factory.StartNew(() =>
                {
                    HandlePlayAudioSyncEx(out bool _);
                });
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        /// <summary>
        /// Handle Play Audio Sync
        /// </summary>
        /// <param name="bIsNeedClearCurrentThreadTasks"></param>
        private void HandlePlayAudioSyncEx(out bool bIsNeedClearCurrentThreadTasks)
        {
            bIsNeedClearCurrentThreadTasks = false;
            try
            {
                if (!StringHelper.IsEmpty(ref this._sAppendTextToSpeech))
                {
                    using (SpeechSynthesizer synth = new SpeechSynthesizer())
                    {
                        synth.SelectVoiceByHints(VoiceGender.Female, VoiceAge.Teen);
                        // Rate 0 is the synthesizer's normal speed. The voice is chosen among the
                        // installed voices as the closest match to the gender and age hints.
                        synth.Rate = 0;
                        synth.Speak(this._sAppendTextToSpeech);
                    }

                }

            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        /// <summary>
        /// Handle Play Audio Sync
        /// </summary>
        /// <param name="bIsNeedClearCurrentThreadTasks"></param>
        private void HandlePlayAudioSync(out bool bIsNeedClearCurrentThreadTasks)
        {
            bIsNeedClearCurrentThreadTasks = false;
            try
            {
                if (!StringHelper.IsEmpty(ref this._sTextToSpeech))
                {
                    using (SpeechSynthesizer synth = new SpeechSynthesizer())
                    {
                        synth.SelectVoiceByHints(VoiceGender.Female, VoiceAge.Teen);
                        synth.Rate = 0;
                        // Speak blocks until the text has been spoken, so the file starts playing
                        // only after speech finishes.
                        synth.Speak(this._sTextToSpeech);
                    }

                }

                if (!this._bIsAvailableFile)
                {
                    return;
                }

                using (WaveFileReader objWaveFileReader = new WaveFileReader(this._sPCMFileFullPath))
                using (WaveOutEvent objWaveOutEvent = new WaveOutEvent())
                {
                    objWaveOutEvent.Init(objWaveFileReader);
                    objWaveOutEvent.Play();
                    // Polls every 100 ms until playback leaves the Playing state, which keeps the
                    // reader and output device alive for the whole clip. Leaving the using blocks
                    // earlier would dispose them and end the sound.
                    while (objWaveOutEvent.PlaybackState == PlaybackState.Playing)
                    {
                        Thread.Sleep(100);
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
