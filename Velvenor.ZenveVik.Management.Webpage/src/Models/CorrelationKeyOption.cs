/*
 * Holds one selectable label together with a flag that marks whether it is currently selected.
 */
namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    public class CorrelationKeyOption
    {
        public string Label { get; set; }
        public bool Selected { get; set; }

        public CorrelationKeyOption() { }
    }
}
