using Killer.Core;

namespace Killer.MVVM.Models
{
    /// <summary>
    /// One line of a chart that the user can show or hide.
    /// </summary>
    public class LineVisibilityModel : ObservableObject
    {
        private bool _isVisible;

        public string Label { get; set; }

        public bool IsVisible { get => _isVisible; set => SetProperty(ref _isVisible, value); }

        public UIUtils.NotificationType Type { get; set; }
    }
}
