using System.ComponentModel;
using Newtonsoft.Json;

namespace RennoTra.Common.Models
{
    /// <summary>
    /// A catalogue endpoint of the Settings list. Data is its domain, which the endpoint lookup
    /// turns into an address; the colours paint its button. Default entries are neither edited
    /// nor deleted; an entry in edit mode (CanEdit) shows a text box in place of its button.
    /// </summary>
    public class ApiModel : SelectableDto, INotifyPropertyChanged
    {
        private bool _isInEditMode;

        public event PropertyChangedEventHandler PropertyChanged;

        public ApiModel()
        {
        }

        public ApiModel(string url, string bgColorHex, string textColor, bool isDefault = false, bool isInEditMode = false)
        {
            Data = url;
            BgColorHex = bgColorHex;
            TextColor = textColor;
            IsDefault = isDefault;
            _isInEditMode = isInEditMode;
        }

        public string BgColorHex { get; set; }

        public string TextColor { get; set; }

        public bool IsDefault { get; set; }

        public override string Data
        {
            get => base.Data;
            set { base.Data = value; Raise(nameof(Data), nameof(Url)); }
        }

        public override bool IsSelected
        {
            get => base.IsSelected;
            set { base.IsSelected = value; Raise(nameof(IsSelected)); }
        }

        public bool IsInEditMode
        {
            get => _isInEditMode;
            set { _isInEditMode = value; Raise(nameof(IsInEditMode), nameof(CanEdit)); }
        }

        [JsonIgnore]
        public string Url => Data;

        [JsonIgnore]
        public bool CanEdit => IsInEditMode;

        private void Raise(params string[] names)
        {
            foreach (var name in names)
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
