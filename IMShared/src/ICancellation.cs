/*
 * Lets an implementer supply a CancellationToken through a read-only property.
 */
using System.Threading;

namespace IMShared;

public interface ICancellation
{
    public CancellationToken GetCancellationToken { get; }
}
