/*
 * Saves a memory stream under a filename, with optional cancellation.
 */
using System.IO;
using System.Threading;

namespace ALLALIO.RCLComponent.Interfaces;

public interface ISaveFile
{
    Task Save(string filename, MemoryStream stream, CancellationToken cancellationToken = default);
    
}
