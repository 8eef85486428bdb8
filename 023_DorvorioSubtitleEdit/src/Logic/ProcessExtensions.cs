using System.Diagnostics;

namespace Dorvorio.SubtitleEdit.Logic;

public static class ProcessExtensions
{
    /// <summary>
    /// Starts the process, reads its redirected output through its handlers, and waits for it to exit. Cancelling
    /// kills the process (and its children) and throws <see cref="OperationCanceledException"/>.
    /// </summary>
    public static async Task StartAndWaitAsync(this Process process, CancellationToken cancellationToken)
    {
        process.Start();
        if (process.StartInfo.RedirectStandardError)
        {
            process.BeginErrorReadLine();
        }

        if (process.StartInfo.RedirectStandardOutput)
        {
            process.BeginOutputReadLine();
        }

        try
        {
            await process.WaitForExitAsync(cancellationToken);
        }
        catch (OperationCanceledException)
        {
            if (!process.HasExited)
            {
                process.Kill(true);
            }

            throw;
        }
    }
}
