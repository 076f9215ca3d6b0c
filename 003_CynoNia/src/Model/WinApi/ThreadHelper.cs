/*
 * Asks a thread to stop by calling Interrupt on it, and returns false only for a null reference or
 * when Interrupt throws.
 */
using System;
using System.Threading;
using CynoNia.Model.Wins;
using System.Windows.Threading;
namespace CynoNia.Model.WinApi
{
    public class ThreadHelper
    {
        public static bool HandleStopThread(ref Thread objThread)
        {
            try
            {
                if (objThread == null)
                {
                    return false;
                }

                // Both branches interrupt. A thread that is not blocked sees the interrupt only
                // when it next sleeps, waits or joins.
                if (objThread.IsAlive)
                {
                    objThread.Interrupt();
                }
                else
                {
                    objThread.Interrupt();
                }
                return true;
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, exception);
            }
            return false;
        }
    }
}
