// Stand-in for Unity's job system interface (engine not on these machines): the scripts implement
// IJobParallelFor but nothing schedules it.
namespace Unity.Jobs
{
    public interface IJobParallelFor
    {
        void Execute(int index);
    }
}
