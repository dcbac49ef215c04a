/*
 * Decides whether a warning or tip is shown, supplies its texts and button captions, and remembers
 * which ones the user dismissed. The constructor seeds the ignore list from persisted integers.
 * BuildWarningViewModel returns null for an ignored warning and otherwise assembles a view model
 * from the message, title and button captions. SetUserResponse and ResetWarnings change the
 * in-memory list and ApplicationStateManager.CurrentState.IgnoreWarnings together and then save,
 * so the two lists stay in step across restarts.
 */
using System.Collections.Generic;
using JALRIVIO.IxriNix.UI.Models;
using System.Windows;
using JALRIVIO.IxriNix.Common.Entities;

namespace JALRIVIO.IxriNix.UI
{
	public class WarningProcessor
    {
        /// <summary>
        /// ShowWarning consults only this list, never the persisted state, which is why every
        /// change also updates the persisted copy.
        /// </summary>
        private List<Warning> _ignorWarnings = new List<Warning>();

        /// <summary>
        /// Each stored integer is cast straight to Warning, so a number with no named member still
        /// enters the list and simply never matches. Duplicate entries are harmless because only
        /// existence is checked.
        /// </summary>
        public WarningProcessor(IList<int> ignoreWarnings)
        {
            foreach (var warningIndex in ignoreWarnings)
            {
                _ignorWarnings.Add((Warning)warningIndex);
            }            
        }

        /// <summary>
        /// After this, every warning and tip shows again, both now and after a restart.
        /// </summary>
        public void ResetWarnings()
        {
            _ignorWarnings.Clear();
            ApplicationStateManager.CurrentState.IgnoreWarnings.Clear();
            ApplicationStateManager.Save();
        }

        /// <summary>
        /// Callers must handle a null result, which means "don't show". For example, after
        /// SetUserResponse(WarningForOverwriteOriginals, true), this call returns null for that
        /// warning.
        /// </summary>
        public IWarningViewModel BuildWarningViewModel(Warning warningMsg)
        {
            IWarningViewModel warningViewModel = null;
            if (ShowWarning(warningMsg))
            {
                var message = GetWarningMessage(warningMsg);
                var title = GetWarningTitle(warningMsg);
                string leftButton, rightButton;
                SetWarningButtons(warningMsg, out leftButton, out rightButton);

                warningViewModel = new WarningViewModel(message, title, leftButton, rightButton);
            }

            return warningViewModel;
        }

        /// <summary>
        /// A false response records nothing, so the warning appears again next time. Repeating a
        /// true response adds duplicate entries to both lists.
        /// </summary>
        public void SetUserResponse(Warning warningMsg, bool isOk)
        {
            if (isOk)
            {
                _ignorWarnings.Add(warningMsg);
                ApplicationStateManager.CurrentState.IgnoreWarnings.Add((int)warningMsg);
                ApplicationStateManager.Save();
            }

        }

        /// <summary>
        /// Both tips share one message, and any other value yields an empty string.
        /// </summary>
        private string GetWarningMessage(Warning warningMsg)
        {
            var message = string.Empty;
            switch (warningMsg)
            {
                case Warning.TipForUpgrade:
                case Warning.TipForReload:
                    message = "We have a great tip for you...";
                    break;
                case Warning.WarningForOverwriteOriginals:
                    message = "IxriNix will overwrite your original photos replacing them with IxriNix versions.";
                    break;
                case Warning.WarningNotFinishedOptimizing:
                    message = "IxriNix has not finished optimizing your photos. Closing the window will stop the optimizing process. Are you sure you want to close the window";
                    break;
                default:
                    break;
            }
            return message;
        }

        /// <summary>
        /// Unlike their messages, the two tips get different titles.
        /// </summary>
        private string GetWarningTitle(Warning warningMsg)
        {
            var title = string.Empty;
            switch (warningMsg)
            {
                case Warning.TipForUpgrade:
                    title = "Thank you for purchasing IxriNix";
                    break;
                case Warning.WarningForOverwriteOriginals:
                    title = "Note: Photos will be replaced";
                    break;
                case Warning.WarningNotFinishedOptimizing:
                    title = "Operation still in progress";
                    break;
                case Warning.TipForReload:
                    title = "Thank you for using IxriNix";
                    break;
                default:
                    break;
            }
            return title;
        }

        /// <summary>
        /// Out parameters must be assigned on every path, so unmatched values get empty captions.
        /// </summary>
        private void SetWarningButtons(Warning warningMsg, out string leftBtnContent, out string rightBtnContent)
        {
            switch (warningMsg)
            {
                case Warning.TipForUpgrade:
                case Warning.TipForReload:
                    leftBtnContent = "No Thanks";
                    rightBtnContent = "Let's See";
                    break;
                case Warning.WarningForOverwriteOriginals:
                    leftBtnContent = "Cancel";
                    rightBtnContent = "Continue";
                    break;
                case Warning.WarningNotFinishedOptimizing:
                    leftBtnContent = "Cancel";
                    rightBtnContent = "Close";
                    break;
                default:
                    leftBtnContent = "";
                    rightBtnContent = "";
                    break;
            }            
        }

        /// <summary>
        /// True unless the warning has been dismissed.
        /// </summary>
        private bool ShowWarning(Warning warningMsg)
        {
            return !_ignorWarnings.Exists(wr => wr == warningMsg);
        }
    }
}
