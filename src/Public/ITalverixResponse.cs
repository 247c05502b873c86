namespace Talverix.Core.Public
{
    /// <summary>
    /// The outcome of an SDK call: the body when successful, else the error message; the code in
    /// both cases.
    /// </summary>
    public interface ITalverixResponse<T>
    {
        bool Successful { get; }
        int Code { get; }
        T Body { get; }
        string Message { get; }
    }
}
