/*
 * Window where the user types an activation key into four text boxes tagged 1 to 4, with
 * ActivationViewModel as its DataContext. Focus moves between the boxes when the view model raises
 * ActiveBlockChanged with a block number and a caret position. A Backspace in an empty box is
 * swallowed and reported to the view model with that box's number. The first box gets focus once
 * the window has loaded.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using JALRIVIO.IxriNix.UI.ViewModels;
using System.Windows.Threading;
using System.Windows.Media.Animation;

namespace JALRIVIO.IxriNix.UI.Views
{
    /// <summary>
    /// Interaction logic for ActivationControl.xaml
    /// </summary>
    public partial class ActivationControl : Window
    {
        #region Fields

        private ActivationViewModel _vm;

        #endregion Fields

        #region C`tors
        public ActivationControl(ActivationViewModel vm)
        {
            InitializeComponent();

            _vm = vm;
            DataContext = vm;

            // The view model decides which box is active; this window only moves focus and the
            // caret.
            _vm.ActiveBlockChanged += new Action<int,int>(OnActiveBlockChanged);

			ActivationInputP1.PreviewKeyDown += OnKeyDownBlock;
			ActivationInputP2.PreviewKeyDown += OnKeyDownBlock;
			ActivationInputP3.PreviewKeyDown += OnKeyDownBlock;
			ActivationInputP4.PreviewKeyDown += OnKeyDownBlock;
            Loaded += ActivationControl_Loaded;
            
        }
		


    
        #endregion C`tros

        #region Methods (Event Handles)

		/// <summary>
		/// PreviewKeyDown runs before the TextBox handles the key, so marking it handled stops the
		/// default Backspace. This happens only when the box is already empty.
		/// </summary>
		private void OnKeyDownBlock(object sender, KeyEventArgs e)
		{
			TextBox txt = (TextBox)sender;
			if (e.Key == Key.Back && txt.Text.Length == 0)
			{
				e.Handled = true;
				// The Tag values "1" to "4" come from the XAML.
				int index = int.Parse(txt.Tag.ToString());
				_vm.HandleDeleteKey(index);
			}
		}
				
		private void OnActiveBlockChanged(int blockIndex, int caretIndex)
		{
			TextBox txt = null;
            switch (blockIndex)
            {
				case 1: 
					txt = ActivationInputP1;
					break;
				case 2: 
					txt = ActivationInputP2;
					break;
                case 3: 
					txt = ActivationInputP3;
					break;
                case 4: 
					txt = ActivationInputP4;
					break;
            }
			Keyboard.Focus(txt);
			// The caret is set after focus, placing the cursor at the position the view model
			// chose.
			txt.CaretIndex = caretIndex;			
		}

        /// <summary>
        /// Focus is given on Loaded, when the boxes are part of a displayed window.
        /// </summary>
        void ActivationControl_Loaded(object sender, RoutedEventArgs e)
        {
            Keyboard.Focus(this.ActivationInputP1);
        }
        #endregion Methods (Event Handles)
    }
}
