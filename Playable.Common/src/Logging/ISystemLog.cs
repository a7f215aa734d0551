namespace Playable.Common.Logging
{
    /// <summary>
    /// The platform's own log (the system console).
    /// </summary>
    public interface ISystemLog
    {
        void WriteLine(object obj);
        void WriteLine();
    }
}
