/*
 * MEF-exported view whose NonShared policy gives every import of the "SelectMeetingView" contract
 * its own new instance.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Windows.Markup;
using FenleRex.Controls;

namespace FenleRex.Views
{
	[Export("SelectMeetingView")]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	public partial class SelectMeetingView : AnimatedControl
	{
		public SelectMeetingView()
		{
			// Builds the visual tree from the paired XAML markup.
			this.InitializeComponent();
		}
	}
}
