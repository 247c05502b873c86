namespace Talverix.Core.Public
{
    /// <summary>
    /// From the most talkative up: a level logs itself and every level below it in this list.
    /// </summary>
    public enum LogLevel
    {
        Verbose,
        Debug,
        Error,
        Exception
    }
}
