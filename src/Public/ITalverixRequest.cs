/*
 * A request carries the callback that receives its typed response.
 */
using System;

namespace Talverix.Core.Public
{
    public interface ITalverixRequest<T>
    {
        Action<ITalverixResponse<T>> Callback { get; set; }
    }
}
