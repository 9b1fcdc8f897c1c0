using System;
using System.Windows.Controls;
using Blacklight.Controls.Calendar.ViewModels;
using Blacklight.Controls.Helpers;

namespace Blacklight.Controls.Calendar.Controls {
  /// <summary>
  /// Represents a single item displaying a day of the week in a Calendar's DayOfWeek Control
  /// </summary>
  public class DayOfWeekItem : Control {
    #region Public Events

    public event EventHandler Selected;

    #endregion Public Events

    #region Public Methods

    /// <summary>
    /// When overridden in a derived class, is invoked whenever application
    /// code or internal processes (such as a rebuilding layout pass) call
    /// <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means
    /// the method is called just before a UI element displays in an application.
    /// For more information, see Remarks.
    /// </summary>
    public override void OnApplyTemplate() {
      base.OnApplyTemplate();

      this.brdRoot =
        (Border)this.GetTemplateChild("brdRoot");

      // Without a template part named brdRoot, the tile neither handles clicks nor gets its
      // brushes.
      if (this.brdRoot == null) {
        return;
      }

      this.brdRoot.MouseLeftButtonUp +=
        this.BrdRoot_MouseLeftButtonUp;

      this.PopulateContent();
    }

    #endregion Public Methods

    #region Private Methods

    private void PopulateContent() {
      // A DataContext of another type throws here; a null one skips styling.
      var viewModel =
        (DaysOfWeekViewModel)this.DataContext;

      if (viewModel == null) {
        return;
      }

      DateTime currentDate =
        viewModel.CalendarViewModel.CurrentDate;

      // Compares the calendar's current date, not a per-tile date, and runs only when the template
      // is applied, so a later change of date does not restyle the tile.
      if (currentDate.Date == DateTime.Today.Date) {
        viewModel.ActiveBackground =
         viewModel.DaysOfWeekView.CurrentDateBackground;

        viewModel.ActiveBorderBrush =
          viewModel.DaysOfWeekView.CurrentDateBorderBrush;

        viewModel.ActiveBorderThickness =
          viewModel.DaysOfWeekView.CurrentDateBorderThickness;
      } else {
        viewModel.ActiveBackground =
         viewModel.DaysOfWeekView.ContentBackground;

        viewModel.ActiveBorderBrush =
          viewModel.DaysOfWeekView.ContentBorderBrush;

        viewModel.ActiveBorderThickness =
          viewModel.DaysOfWeekView.ContentBorderThickness;
      }
    }

    private void BrdRoot_MouseLeftButtonUp(object sender,
      System.Windows.Input.MouseButtonEventArgs e) {
      var dayOfWeekViewModel =
        (DaysOfWeekViewModel)this.DataContext;

      if (dayOfWeekViewModel == null) {
        return;
      }

      CalendarMode currentDisplayMode =
        dayOfWeekViewModel.CalendarViewModel
          .CurrentDisplayMode;

      // Clicks in any other display mode are ignored.
      if (currentDisplayMode == CalendarMode.WorkWeek ||
        currentDisplayMode == CalendarMode.FullWeek) {
        if (this.Selected != null) {
          // The event args are always null, so handlers must not read them.
          this.Selected(this, null);
        }
      }
    }

    #endregion Private Methods

    #region Public Constructors - Overhead

    public DayOfWeekItem() {
      // Uses the default style keyed on this type, which supplies the template.
      this.DefaultStyleKey =
        typeof(DayOfWeekItem);
    }

    #endregion Public Constructors - Overhead

    #region Private Fields

    private Border brdRoot;

    #endregion Private Fields
  }
}
