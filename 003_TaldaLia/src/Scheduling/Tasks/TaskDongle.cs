/*
 * Common base for tasks that are created without a target beacon.
 */
namespace TaldaLia.Scheduling.Tasks
{
    internal abstract class TaskDongle : Task
    {
        public TaskDongle()
        {
        }
    }
}
