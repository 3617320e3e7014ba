/*
 * Code-behind for the float editor that turns key presses and loss of keyboard focus into calls on
 * the FloatEditorViewModel in DataContext, which every handler casts to that type.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace QuavoVik.Presentation.Controls.ParameterEditor
{
	/// <summary>
	/// Interaction logic for FloatEditorView.xaml
	/// </summary>
	public partial class FloatEditorView : UserControl
	{
		public FloatEditorView()
		{
			InitializeComponent();
			StackPanel.IsKeyboardFocusWithinChanged += OnIsKeyboardFocusWithinChanged;
		}

		private void FloatEditorView_OnPreviewKeyDown(object sender, KeyEventArgs args)
		{
			// Deleting text marks the value changed, so RefreshValue stops reloading it from the
			// parameter.
			if (args.Key == Key.Delete || args.Key == Key.Back)
			{
				((FloatEditorViewModel)this.DataContext).HasChanged = true;
			}
			if (args.Key == Key.Return)
			{
				ICommand saveCommand = ((FloatEditorViewModel)this.DataContext).SaveCommand;
				if (saveCommand != null)
				{
					saveCommand.Execute(null);
				}
				// Return is marked handled even when there is no command, so the key goes no
				// further.
				args.Handled = true;
			}
		}

		private void OnIsKeyboardFocusWithinChanged(object sender, DependencyPropertyChangedEventArgs args)
		{
			bool oldValue = (bool)args.OldValue; 
			bool newValue = (bool)args.NewValue;
			// Only the change from focus inside to focus outside autosaves, so moving focus
			// between child elements does not.
			if (oldValue && !newValue)
			{
				((FloatEditorViewModel)this.DataContext).Autosave();
			}
		}
	}
}
