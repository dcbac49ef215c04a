/*
 * Runs the four-block activation-code window and keeps keyboard focus moving between the blocks
 * under the view model's direction. The window reports a Backspace in an empty block to the view
 * model. The view model answers through ActiveBlockChanged, and the window then focuses the chosen
 * block and places the caret. While the window is open, dropping onto the main window is switched
 * off. On close, dropping is switched back on, and after a successful activation the tip dialog is
 * shown before the app is enabled again.
 */
namespace JALRIVIO.IxriNix.UI.Views
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;
    using JALRIVIO.IxriNix.UI.ViewModels;
    using System.Windows.Input;
    using System.Windows.Controls.Primitives;


    /// <summary>
    /// PartialActivationControl
    /// </summary>
    public partial class PartialActivationControl : Window
    {
        private ActivationViewModel _vm;
        /// <summary>
        /// One view model serves as both the binding source and the event source. All four blocks
        /// share one key handler and are told apart by their XAML Tag.
        /// </summary>
        public PartialActivationControl(ActivationViewModel vm)
        {
            InitializeComponent();
            _vm = vm;
            DataContext = vm;
            Loaded += PartialActivationControl_Loaded;

            this.Closed += PartialActivationControl_Closed;
            _vm.ActiveBlockChanged += OnActiveBlockChanged;

            ActivationInputP1.PreviewKeyDown += OnKeyDownBlock;
            ActivationInputP2.PreviewKeyDown += OnKeyDownBlock;
            ActivationInputP3.PreviewKeyDown += OnKeyDownBlock;
            ActivationInputP4.PreviewKeyDown += OnKeyDownBlock;

        }

        /// <summary>
        /// Only Backspace in an empty block is intercepted. Marking it handled stops the TextBox
        /// from acting on it, and the block number parsed from Tag ("1" to "4") lets the view model
        /// decide where to move.
        /// </summary>
        void OnKeyDownBlock(object sender, KeyEventArgs e)
        {
            var textBox = (TextBox)sender;
            if (e.Key == Key.Back && textBox.Text.Length == 0)
            {
                e.Handled = true;
                var blockIndex = int.Parse(textBox.Tag.ToString());
                _vm.HandleDeleteKey(blockIndex);
            }
        }

        /// <summary>
        /// Maps block numbers 1 to 4 onto the text boxes, then focuses the chosen box and places
        /// the caret. For example, (2, 4) focuses the second block with the caret after its fourth
        /// character.
        /// </summary>
        void OnActiveBlockChanged(int blockIndex, int caretIndex)
        {
            TextBox activeTextBox = null;
            switch (blockIndex)
            {
                case 1:
                    activeTextBox = ActivationInputP1;
                    break;
                case 2:
                    activeTextBox = ActivationInputP2;
                    break;
                case 3:
                    activeTextBox = ActivationInputP3;
                    break;
                case 4:
                    activeTextBox = ActivationInputP4;
                    break;
            }

            Keyboard.Focus(activeTextBox);
            activeTextBox.CaretIndex = caretIndex;
        }


        /// <summary>
        /// Typing starts in the first block.
        /// </summary>
        void PartialActivationControl_Loaded(object sender, RoutedEventArgs e)
        {
            Keyboard.Focus(ActivationInputP1);
            System.Windows.Application.Current.MainWindow.AllowDrop = false;
        }

        /// <summary>
        /// Activation state is read from the main window's view model. The app is re-enabled only
        /// inside the tip dialog's callback, and only when activation succeeded; otherwise
        /// IsAppDisabled is left as it is here.
        /// </summary>
        void PartialActivationControl_Closed(object sender, EventArgs e)
        {
            System.Windows.Application.Current.MainWindow.AllowDrop = true;
            var vm = (MainWindowViewModel)System.Windows.Application.Current.MainWindow.DataContext;
            if (vm.IsActivated)
                vm.ShowTipDialog(() => { vm.IsAppDisabled = false; });
        }

        /// <summary>
        /// Cancelling only closes the window, so the Closed handler above still restores dropping.
        /// </summary>
        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            Close();
        }


    }
}
