using System.Linq.Expressions;
using System.Reactive.Subjects;
using Lorrorix.Attributes;
using Lorrorix.Controls;
using Lorrorix.Extensions;
using Lorrorix.Models;
using Lorrorix.Services;
using Lorrorix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Point = Xamarin.Forms.Point;

namespace Lorrorix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [ChildViewModel(typeof(SettingsViewModel), true)]
    public partial class SettingsView : ChildView {
        public SettingsView() {
            InitializeComponent();

            // Each update request flips the shown section between mainGrid and topGrid and passes
            // the html through unchanged; any other current value is left as is.
            ListView.OnUpdateRequest += html => {
                Grid? newGrid = null;

                if (ReferenceEquals(Observable.Value, mainGrid)) {
                    newGrid = topGrid;
                } else if (ReferenceEquals(Observable.Value, topGrid)) {
                    newGrid = mainGrid;
                }

                if (newGrid != null) {
                    Observable.Value = newGrid;
                }

                return html;
            };
            
            SubtitleFont.ObservableData.ValueChange += eventdata => {
                var bgColor = TopSubtitleBgColor.ObservableData.Data;

                if (bgColor.NullOrEmpty()) {
                    bgColor = BottomSubtitleBgColor.ObservableData.Data;
                }

                var textColor = TopSubtitleTextColor.ObservableData.Data;

                if (textColor.NullOrEmpty()) {
                    textColor = TopSubtitleTextColor.ObservableData.Data;
                }

                // The anchor follows only the top background colour, so the caption sits at the
                // bottom whenever that colour is empty.
                var anchor = TopSubtitleBgColor.ObservableData.Data.NullOrEmpty() ? View.SubtitleAnchor.Bottom : View.SubtitleAnchor.Top;

                View.ToggleCaptionAnchor(anchor);

                SubtitleTest.IsVisible = true;
                SubtitleTest.SetLocalized();
                SubtitleTest.FontFamily = eventdata.data;
                SubtitleTest.BackgroundColor = bgColor.ToColor();
                SubtitleTest.TextColor = textColor.ToColor();
 
                // An empty font is replaced by a per-platform default written back into the same
                // observable data.
                if (eventdata.data.NullOrEmpty()) {
                    SubtitleFont.ObservableData.Data = Device.RuntimePlatform == Device.UWP ? "Helvetica" : "monospace";
                }
            };
            
            // Starting on mainGrid means the first update request switches to topGrid.
            Observable.Value = mainGrid;
        }
    }
}
