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
        /// <summary>
        /// Search steps of the add-device view: every cause to check, and the last one.
        /// </summary>
        Exception_Sequence_ALL,
        Exception_Sequence_Final,
    }
}
