namespace Velvenor.ZenveVik.Management.Webpage.Models.ViewModels
{
    /// <summary>
    /// Wraps a plain value as a grid row, so the grid can filter and sort it by "Value".
    /// </summary>
    public class ValueContainer
    {
        public ValueContainer(string value)
        {
            Value = value;
        }

        public string Value { get; private set; }
    }
}
