/*
 * Keeps the machine from sleeping from SetActive(true) until SetActive(false) or Dispose. On
 * Windows it sets the calling thread's execution state. On Linux it starts a systemd-inhibit child
 * whose sleep lock lasts as long as that child runs, and ends the child on release. On other
 * systems only the flag changes.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Dorvorio.SubtitleEdit.Logic;

/// <summary>
/// Keeps the computer from going to sleep while active, e.g. during a long analysis: on Windows through
/// SetThreadExecutionState, on Linux through a systemd-inhibit process held open while active.
/// </summary>
public sealed class SleepInhibitorScope : IDisposable
{
    /// <summary>
    /// With EsContinuous the request lasts until the next call. Combined with EsSystemRequired it
    /// blocks idle sleep; alone it clears the request.
    /// </summary>
    private const uint EsContinuous = 0x80000000;
    private const uint EsSystemRequired = 0x00000001;

    private readonly string _reason;
    private Process _inhibitProcess;
    private bool _isActive;

    public SleepInhibitorScope(string reason)
    {
        _reason = reason ?? "Working";
    }

    public bool IsActive => _isActive;

    public void SetActive(bool active)
    {
        // Repeated calls with the same value do nothing, so at most one inhibit process exists at
        // a time.
        if (active == _isActive)
        {
            return;
        }

        _isActive = active;
        if (OperatingSystem.IsWindows())
        {
            SetThreadExecutionState(active ? EsContinuous | EsSystemRequired : EsContinuous);
        }
        else if (OperatingSystem.IsLinux())
        {
            if (active)
            {
                try
                {
                    // The child runs "sleep infinity", so the lock is held until
                    // StopInhibitProcess kills it.
                    _inhibitProcess = Process.Start(new ProcessStartInfo("systemd-inhibit", $"--what=sleep --why=\"{_reason}\" sleep infinity")
                    {
                        UseShellExecute = false,
                        CreateNoWindow = true,
                    });
                }
                catch (System.ComponentModel.Win32Exception)
                {
                    _inhibitProcess = null; // no systemd here: sleep is not inhibited
                }
            }
            else
            {
                StopInhibitProcess();
            }
        }
    }

    public void Dispose()
    {
        // Releases through the normal path first. StopInhibitProcess then finds no child when
        // SetActive already stopped it.
        SetActive(false);
        StopInhibitProcess();
    }

    private void StopInhibitProcess()
    {
        if (_inhibitProcess != null)
        {
            if (!_inhibitProcess.HasExited)
            {
                _inhibitProcess.Kill();
            }

            _inhibitProcess.Dispose();
            _inhibitProcess = null;
        }
    }

    [DllImport("kernel32.dll")]
    private static extern uint SetThreadExecutionState(uint flags);
}
