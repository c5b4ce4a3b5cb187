namespace Lorrorix.Models
{
    /// <summary>
    /// A choice of a row of buttons, such as a category, marked while it is the selected one.
    /// </summary>
    public class SelectionModel : ObservableModel
    {
        private bool _isSelected;

        public string Name { get; set; }

        public bool IsSelected { get => _isSelected; set => SetProperty(ref _isSelected, value); }
    }
}
