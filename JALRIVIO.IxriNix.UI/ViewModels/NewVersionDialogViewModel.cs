/*
 * Stores the heading, item list and mandatory flag given at construction and exposes them, with
 * two commands, for binding. Both commands report through the one callback: the right command
 * passes true, and the left passes false only when the update is not mandatory.
 */
using System;
using System.Collections.Generic;

using JALRIVIO.IxriNix.UI.Commands;
using System.Windows.Input;
using JALRIVIO.IxriNix.UI.Utils;
using JALRIVIO.IxriNix.UI.Views;
using System.Windows;

namespace JALRIVIO.IxriNix.UI.ViewModels
{
    public class NewVersionDialogViewModel
    {
        private Action<bool> _updateCallback;

        public NewVersionDialogViewModel(string version, List<string> items, bool isMandatory, Action<bool> updateCallback)
        {
            // Version holds the whole heading, not the bare version; passing 2.1 yields the fixed
            // prefix followed by 2.1.
            Version = "Whats New in IxriNix " + version;

            // The caller's list is kept by reference, not copied.
            Items = items;

            IsMandatory = isMandatory;

            _updateCallback = updateCallback;
        }

        public string Version { get; private set; }

        public List<string> Items { get; private set; }

        public bool IsMandatory { get; private set; }

        public string LeftButtonText
        {
            get
            {
                return IsMandatory ? "Close" : "Remind Me Later";
            }
        }

        public ICommand LeftCommand
        {
            get
            {
                // Each read of the property builds a new command.
                return new RelayCommand<object>(_ =>
                    {
                        if (IsMandatory)
                        {
                            // On a mandatory update the callback is never invoked.
                            ProcessHelper.KillCurrentProcess();
                        }
                        else
                        {
                            _updateCallback(false);
                        }
                    });
            }
        }

        public ICommand RightCommand
        {
            get
            {
                return new RelayCommand<object>(_ =>
                {
                    _updateCallback(true);
                });
            }
        }
    }
}
