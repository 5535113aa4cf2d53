/*
 * Lets a view model be told which tab to select by index.
 */
namespace Killer.Services
{
    internal interface ITabbedViewModel
    {
        void SetSelectedTabIndex(int tabIndex);
    }
}
