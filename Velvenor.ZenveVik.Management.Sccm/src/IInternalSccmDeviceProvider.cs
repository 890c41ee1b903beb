/*
 * Extends the device lookup contract with start, stop and dispose lifecycle calls.
 */
namespace Velvenor.ZenveVik.Management.Sccm
{
    public interface IInternalSccmDeviceProvider : ISccmDeviceProvider, System.IDisposable
    {
        void Start();
        void Stop();
    }
}
