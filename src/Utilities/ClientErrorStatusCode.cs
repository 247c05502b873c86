/*
 * Names HTTP status 408, Request Timeout, for internal code.
 */
namespace Talverix.Utilities
{
    internal enum ClientErrorStatusCode
    {
        RequestTimeout = 408
    }
}
