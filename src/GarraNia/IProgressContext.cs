/*
 * Lets long work report progress and status, finish, and poll for cancellation.
 */
namespace GarraNia
{
    public interface IProgressContext
    {
        void UpdateProgress(double progress);
        void UpdateStatus(string status);
        void Finish();
        bool Canceled { get; }
    }
}
