/*
 * Service engineer record with names, user name, mobile number, working region and an optional
 * default scheduler partition.
 */
namespace MOT.Sql.task
{
    public interface IActiveServiceEngineer
    {
        int? DefaultSchedulerPartitionId { get; set; }

        int Id { get; set; }

        string FirstName { get; set; }

        string LastName { get; set; }

        string Mobile { get; set; }

        string UserName { get; set; }

        string WorkingRegion { get; set; }
    }
}
