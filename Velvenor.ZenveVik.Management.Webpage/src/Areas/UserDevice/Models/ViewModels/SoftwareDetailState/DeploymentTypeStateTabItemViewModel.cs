/*
 * Pairs a name with its content for one tab item in the deployment type state view.
 */
namespace Velvenor.ZenveVik.Management.Webpage.Areas.UserDevice.Models.ViewModels.SoftwareDetailState
{
    public class DeploymentTypeStateTabItemViewModel
    {
        public string Name { get; set; }

        public string Content { get; set; }
    }
}
