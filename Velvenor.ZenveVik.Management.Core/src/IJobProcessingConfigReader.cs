namespace Velvenor.ZenveVik.Management.Core
{
  public interface IJobProcessingConfigReader
  {
    /// <summary>
    /// Returns the job processing configuration as one object.
    /// </summary>
    JobProcessingConfig Read();
  }
}
