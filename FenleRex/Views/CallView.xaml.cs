/*
 * Exported to MEF as "CallView" with NonShared policy, so each import receives its own view
 * instance.
 */
namespace FenleRex.Views {
	using System.ComponentModel.Composition;
	using System.Windows;
	using System.Windows.Controls;
	using FenleRex.Controls;

	[Export("CallView"), PartCreationPolicy(CreationPolicy.NonShared)]
	public partial class CallView : AnimatedControl {
		public CallView() {
			this.InitializeComponent();
		}
	}
}
