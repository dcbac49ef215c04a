using System;

namespace JALRIVIO.IxriNix.UI.Models
{
    /// <summary>
    /// A two-button warning or tip: ButtonPressed is raised after ShouldContinue is set.
    /// </summary>
    public interface IWarningViewModel
    {
        event Action ButtonPressed;

        bool ShouldContinue { get; }

        bool DontShowAgain { get; set; }
    }
}
