/*
 * Holds the header, message text, size and visibility of a general message popup, raising
 * PropertyChanged on every set so a bound view refreshes. UpdateContent fills in the header and
 * message and shows the popup again in one call.
 */
using System.ComponentModel;

namespace JALRIVIO.IxriNix.UI.ViewModels
{
    public class GeneralMessageViewModel : INotifyPropertyChanged
    {
        #region Data Members

        string _messageText;
        string _headerText;
        bool _isVisible;
        double _messageHigh;
        double _width;

        #endregion

        #region Constructor

        /// <summary>
        /// New popups start visible.
        /// </summary>
        public GeneralMessageViewModel()
        {
            IsVisible = true;
        }

        #endregion

        #region Properties

        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                _isVisible = value;
                OnPropertyChanged("IsVisible");
            }
        }

        public double Width
        {
            get { return _width; }
            set
            {
                _width = value;
                OnPropertyChanged("Width");
            }
        }

        /// <summary>
        /// Height of the message area, kept as a bindable value next to Width. Every set notifies,
        /// even when the value is unchanged.
        /// </summary>
        public double MessageHigh
        {
            get { return _messageHigh; }
            set
            {
                _messageHigh = value;
                OnPropertyChanged("MessageHigh");
            }
        }

        public string Header
        {
            get { return _headerText; }
            set
            {
                _headerText = value;
                OnPropertyChanged("Header");
            }
        }

        public string Message
        {
            get { return _messageText; }
            set
            {
                _messageText = value;
                OnPropertyChanged("Message");
            }
        }
        #endregion

        #region Private Methods

        void OnPropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                var arg = new PropertyChangedEventArgs(property);
                PropertyChanged(this, arg);
            }
        }

        #endregion

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        /// <summary>
        /// Sets IsVisible last, so a popup hidden earlier reappears only after its new header and
        /// message are in place.
        /// </summary>
        internal void UpdateContent(string title, string message)
        {
            Header = title;
            Message = message;
            IsVisible = true;
        }
    }
}
