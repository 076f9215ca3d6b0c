namespace CynoNia.Model.Wins
{
    public enum ExceptionSequence
    {
        /// <summary>
        /// Unparsed (0) is the default before any cause is known.
        /// </summary>
        Unparsed = 0,
        DLLMiss,
        InvalidOption,
        XExceptionBeforeCallingSDK,
    }
}
