/*
 * Code-behind for the integer editor that forwards the Delete, Backspace and Return keys and the
 * up-down control's loss of focus to the IntegerEditorViewModel in DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace QuavoVik.Presentation.Controls.ParameterEditor
{
	/// <summary>
	/// Interaction logic for IntegerEditorView.xaml
	/// </summary>
	public partial class IntegerEditorView : UserControl
	{
		public IntegerEditorView()
		{
			InitializeComponent();
		}

		private void IntegerEditorView_OnPreviewKeyDown(object sender, KeyEventArgs args)
		{
			// Marks the value changed so that a refresh will not overwrite text being erased.
			if (args.Key == Key.Delete || args.Key == Key.Back)
			{
				((IntegerEditorViewModel)this.DataContext).HasChanged = true;
			}
			if (args.Key == Key.Return)
			{
				ICommand saveCommand = ((IntegerEditorViewModel)this.DataContext).SaveCommand;
				if (saveCommand != null)
				{
					saveCommand.Execute(null);
				}
				args.Handled = true;
			}

		}

		/// <summary>
		/// Autosave is attempted each time the up-down control loses focus.
		/// </summary>
		private void UpDown_OnLostFocus(object sender, RoutedEventArgs e)
		{
			((IntegerEditorViewModel)this.DataContext).Autosave();
		}

	}
}
