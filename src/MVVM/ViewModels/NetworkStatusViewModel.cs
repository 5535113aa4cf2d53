/*
 * Exposes the global category collection for binding; the property holds the same collection
 * instance, so it reflects any changes made to it.
 */
using System.Collections.ObjectModel;

namespace Killer.MVVM.ViewModels;

public class NetworkStatusViewModel : Core.ViewModel
{
  public ObservableCollection<Models.CategoryModel> CategoriesList { get; set; }

  public MenuViewModel MenuViewModel { get; set; }

  public NetworkStatusViewModel()
  {
    CategoriesList = DataAccess.Globals.CategoryTbl.CategoryCollection;
  }

  public override void Dispose()
  {

  }
}
