/*
 * A MAUI page whose constructor only loads its XAML layout.
 */
using CommunityToolkit.Maui.Views;

namespace App_CyviRix.Pages;

public partial class GalleryShowPage : ContentPage
{	

	public GalleryShowPage()
	{
		// Builds the controls declared in the page's XAML.
		InitializeComponent();
	}
}
