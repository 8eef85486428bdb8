/*
 * Receives the arguments passed when another instance of a single-instance application starts.
 */
namespace IXVELIO.WPF.SingleInstance
{
    public interface ISingleInstanceApplication
    {
        void OnStartupNextInstance(string[] args);
    }
}
