/*
 * Declares a compiled XAML view built on ChildView and tied to ActorsViewModel through the
 * ChildViewModel attribute.
 */
using Lorrorix.Attributes;
using Lorrorix.Controls;
using Lorrorix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Lorrorix.Views
{
	[ChildViewModel(typeof(ActorsViewModel), true)]
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ActorsView : ChildView
	{
		public ActorsView()
		{
			// Builds the controls defined in the paired XAML markup.
			InitializeComponent();
		}
	}
}
