namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    /// <summary>
    /// One line a device action wrote to its output or error stream.
    /// </summary>
    public class ProcessOutputItem
    {
        private ProcessOutputItem()
        {
        }

        public ProcessOutputType Type { get; private set; }

        public string Data { get; private set; }

        public static ProcessOutputItem ConvertFromServiceObject(Common.DeviceActions.OutputItem outputItem)
        {
            return new ProcessOutputItem
            {
                Type = EnumConverter.ConvertToWebpageEnum(outputItem.Type),
                Data = outputItem.Data
            };
        }
    }
}
