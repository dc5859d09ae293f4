/*
 * Prism event carrying a MainMenuViewModel.SelectedMenu value to its subscribers.
 */
using Prism.Events;
using Valsanix.Report.UI.ViewModels;

namespace Valsanix.Report.UI.Events
{
    public class MainMenuChange : PubSubEvent<MainMenuViewModel.SelectedMenu>
    {
    }
}
