/*
 * Implements ITalverixResponse with private setters, so a response is made only through Success or
 * Error.
 */
namespace Talverix.Core.Public
{
    internal class TalverixResponse<T> : ITalverixResponse<T>
    {
        public bool Successful { get; private set; }
        public int Code { get; private set; }
        public T Body { get; private set; }
        public string Message { get; private set; }

        internal static TalverixResponse<T> Success(int code, T body)
        {
            return new TalverixResponse<T> { Successful = true, Code = code, Body = body };
        }

        /// <summary>
        /// Successful stays false and Body stays default(T), e.g. null for a class type.
        /// </summary>
        internal static TalverixResponse<T> Error(int code, string message)
        {
            return new TalverixResponse<T> { Code = code, Message = message };
        }
    }
}
