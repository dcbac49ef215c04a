/*
 * Tests UI logic without opening windows: warning dismissal and reset through the saved state,
 * splitting and focus in the activation code view model, and the pending-count, saved-space and
 * ratio displays. PreFlightState, RatioState and ExpandedRatioState are made with
 * GetUninitializedObject so their constructors never run. Private PreFlightState methods are
 * called through reflection.
 */
using System.Reflection;
using System.Runtime.Serialization;
using JALRIVIO.IxriNix.Common.Entities;
using JALRIVIO.IxriNix.UI;
using JALRIVIO.IxriNix.UI.ProcessStates;
using JALRIVIO.IxriNix.UI.Utils;
using JALRIVIO.IxriNix.UI.ViewModels;
using Xunit;

namespace JALRIVIO.IxriNix.Tests
{
    [Collection("Program")]
    public class UiTests
    {
        /// <summary>
        /// The fixture is taken only so the collection's program is set up, with its state loaded,
        /// before these tests run.
        /// </summary>
        public UiTests(ProgramFixture program)
        {
        }

        [Fact]
        public void AWarningDismissedForGoodStaysAwayAcrossRestartsUntilTheWarningsAreReset()
        {
            var processor = new WarningProcessor(ApplicationStateManager.CurrentState.IgnoreWarnings);
            Assert.NotNull(processor.BuildWarningViewModel(Warning.GeneralOverwrite));

            // Dismissing GeneralOverwrite for good is saved. After a reload, a new processor also
            // hides WarningForOverwriteOriginals but still shows Exit.
            processor.SetUserResponse(Warning.GeneralOverwrite, true);
            ApplicationStateManager.Load();
            var restarted = new WarningProcessor(ApplicationStateManager.CurrentState.IgnoreWarnings);

            Assert.Null(restarted.BuildWarningViewModel(Warning.WarningForOverwriteOriginals));
            Assert.NotNull(restarted.BuildWarningViewModel(Warning.Exit));

            // After ResetWarnings and a reload, the warning shows again, both in this processor
            // and in one built from the reloaded state.
            restarted.ResetWarnings();
            ApplicationStateManager.Load();

            Assert.NotNull(restarted.BuildWarningViewModel(Warning.GeneralOverwrite));
            Assert.NotNull(new WarningProcessor(ApplicationStateManager.CurrentState.IgnoreWarnings).BuildWarningViewModel(Warning.GeneralOverwrite));
        }

        [Fact]
        public void APastedCodeSpreadsOverTheFourBlocksAndEnablesContinueOnlyWhenWhole()
        {
            var whole = new ActivationViewModel();
            // A pasted code with dashes, typed into the first block, is split into four
            // 4-character blocks. ActivationCode joins them without dashes.
            whole.ActivationCodeP1 = "ABCD-EFGH-IJKL-MNOP";

            Assert.Equal(new[] { "ABCD", "EFGH", "IJKL", "MNOP" }, new[] { whole.ActivationCodeP1, whole.ActivationCodeP2, whole.ActivationCodeP3, whole.ActivationCodeP4 });
            Assert.Equal("ABCDEFGHIJKLMNOP", whole.ActivationCode);
            Assert.True(whole.IsActivationButtonEnable);

            var shortCode = new ActivationViewModel();
            // Fifteen characters leave "MNO" in the last block, and the button stays disabled.
            shortCode.ActivationCodeP1 = "ABCD-EFGH-IJKL-MNO";

            Assert.Equal("MNO", shortCode.ActivationCodeP4);
            Assert.False(shortCode.IsActivationButtonEnable);
        }

        [Fact]
        public void DeleteInTheSecondBlockBeforeAnythingIsTypedMovesFocusToAnEmptyFirstBlock()
        {
            var empty = new ActivationViewModel();
            int focusedBlock = 0;
            empty.ActiveBlockChanged += (block, caret) => focusedBlock = block;

            // With every block empty, Delete in block 2 moves focus to block 1. Block 1 holds an
            // empty string, not null.
            empty.HandleDeleteKey(2);

            Assert.Equal(1, focusedBlock);
            Assert.Equal(string.Empty, empty.ActivationCodeP1);
        }

        [Fact]
        public void ThePreflightCountShowsZeroAgainAfterAReset()
        {
            var preflight = (PreFlightState)FormatterServices.GetUninitializedObject(typeof(PreFlightState));
            string shown = null;
            preflight.PropertyChanged += (sender, args) => shown = preflight.Pending;

            // Pending is shown as a seven-digit zero-padded count. Each call raises
            // PropertyChanged, so the value the handler captures follows both the increment and
            // the Reset.
            typeof(PreFlightState).GetMethod("IncrementPendingResult", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(preflight, null);
            Assert.Equal("0000001", shown);
            typeof(PreFlightState).GetMethod("Reset", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(preflight, null);

            Assert.Equal("0000000", shown);
        }

        /// <summary>
        /// Units step by 1000. 500 bytes is 0.5 KB and 2,500,000 is 2.5 MB. 999,999,999 bytes is
        /// 999.999999 MB, which rounds to 1000 MB, so it is shown as 1.00 GB with fraction 0. GB is
        /// the top unit, so 1,234,567,890,123 bytes gives 1234 with 0.57.
        /// </summary>
        [Theory]
        [InlineData(500UL, 0, 0.5, Units.KB)]
        [InlineData(2500000UL, 2, 0.5, Units.MB)]
        [InlineData(999999999UL, 1, 0.0, Units.GB)]
        [InlineData(1234567890123UL, 1234, 0.57, Units.GB)]
        public void SavedSpaceIsShownInTheUnitThatKeepsItUnderAThousand(ulong bytes, int integer, double fraction, Units unit)
        {
            int shownInteger;
            double shownFraction;
            Units shownUnit;
            // With 2 as the second argument, every case expects the fraction rounded to two
            // digits, as in 0.567… becoming 0.57.
            UnitConvertor.ConvertBytesTo(bytes, 2, out shownInteger, out shownFraction, out shownUnit);

            Assert.Equal(integer, shownInteger);
            Assert.Equal(fraction, shownFraction, 6);
            Assert.Equal(unit, shownUnit);
        }

        [Fact]
        public void TheRatioIsShownWithTwoDecimalsAndWiderAbove999Percent()
        {
            // Built without BaseState's constructor, which waits on WPF's dispatcher for the trial's count.
            var ratio = (RatioState)FormatterServices.GetUninitializedObject(typeof(RatioState));
            // The plain ratio is shown with two decimals (3.2 becomes "3.20") and also keeps the
            // number. The expanded one shows 10.5 as "10.5".
            var expanded = (ExpandedRatioState)FormatterServices.GetUninitializedObject(typeof(ExpandedRatioState));

            ratio.UpdateReducedBy(3.2);
            expanded.UpdateReducedBy(10.5);

            Assert.Equal("3.20", ratio.ReducedByDisplay);
            Assert.Equal(3.2, ratio.ReducedNum);
            Assert.Equal("10.5", expanded.ReducedByDisplay);
        }
    }
}
