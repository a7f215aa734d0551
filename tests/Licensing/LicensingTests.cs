using System;
using System.IO;
using System.Linq;
using AppKit;
using Playable.Application;
using Playable.Application.Audio;
using Playable.Application.Licensing;
using Playable.Application.Licensing.LicenseDetails;
using Playable.Application.Licensing.Trial;
using Playable.Mac.Views.TrialNotification;
using Xunit;
using static Playable.Tests.TestInput;

namespace Playable.Tests.Licensing
{
    /// <summary>
    /// The trial and the licence key check through the program's own stores (user defaults, the
    /// user's folder, temp) and dialogs. The run is a new user's first start; a test that needs another
    /// trial state writes that first-run date to the stores and restores the real one after.
    /// </summary>
    public class LicensingTests
    {
        private readonly IApplicationViewModel _app = Program.App;

        private static IAppRunInfoStore[] Stores => Program.Resolve<IAppRunInfoStoreProvider>().InfoStores.ToArray();

        private static IApplicationLicenceManager Manager => Program.Resolve<IApplicationLicenceManager>();

        /// <summary>Checks the licence as start-up does, with the trial begun that many days ago.</summary>
        private static void CheckWithFirstRunDaysAgo(double days, Action whileSo)
        {
            var firstRun = Stores[0].GetFirstRunDateTime().Value;
            try
            {
                foreach (var store in Stores) store.SetFirstRunDateTime(DateTime.UtcNow.AddDays(-days));
                Program.OnMain(Manager.CheckLicensing);
                whileSo();
            }
            finally
            {
                foreach (var store in Stores) store.SetFirstRunDateTime(firstRun);
                Program.OnMain(Manager.CheckLicensing);
            }
        }

        /// <summary>The trial dialogs shown during the action, by their titles; each is answered with the given button's action.</summary>
        private static string[] TrialDialogsShownDuring(Action action, params string[] answers)
        {
            var asked = HeadlessAnswers.Questions.Length;
            foreach (var answer in answers) HeadlessAnswers.Enqueue(answer);
            action();
            return HeadlessAnswers.Questions.Skip(asked).Where(q => q.Contains(nameof(TrialNotificationViewController)))
                .Select(q => q.Split('"')[1]).ToArray();
        }

        /// <summary>Waits until the queued answers are taken and the dialogs closed, so the main window is key again.</summary>
        private static void WaitUntilAnswered() =>
            WaitUntil(() => HeadlessAnswers.Count == 0 && NSApplication.SharedApplication.MainWindow?.IsKeyWindow == true, "the dialogs are answered");

        [Fact]
        public void FirstStartBeginsTheTrialAndADeletedStoreGetsTheDateBack()
        {
            var firstRun = Stores[0].GetFirstRunDateTime();

            Assert.Equal(LicensedState.Trialing, Manager.LicensedState);
            Assert.False(_app.IsLocked);
            Assert.InRange(firstRun.Value, Program.StartedUtc, DateTime.UtcNow);
            Assert.All(Stores, store => Assert.Equal(firstRun, store.GetFirstRunDateTime()));

            File.Delete(Path.Combine(Path.GetTempPath(), "Playable.FirstRun"));
            Assert.Contains(Stores, store => store.GetFirstRunDateTime() == null);
            Program.OnMain(Manager.CheckLicensing);

            Assert.All(Stores, store => Assert.Equal(firstRun, store.GetFirstRunDateTime()));
            Assert.Equal(LicensedState.Trialing, Manager.LicensedState);
        }

        [Fact]
        public void InTheReminderPeriodTheTrialGoesOnWithAReminder()
        {
            var shown = TrialDialogsShownDuring(() => CheckWithFirstRunDaysAgo(3, () =>
            {
                Assert.Equal(LicensedState.Trialing, Manager.LicensedState);
                Assert.False(_app.IsLocked);
                WaitUntilAnswered();
            }), "continueTrial:");

            Assert.Equal(new[] { "Trial" }, shown);
        }

        [Fact]
        public void AfterSevenDaysTheTrialHasExpiredAndEveryCommandIsRefused()
        {
            var track = OpenWav(1);

            // The person goes to enter a licence and cancels.
            var shown = TrialDialogsShownDuring(() => CheckWithFirstRunDaysAgo(8, () =>
            {
                Assert.Equal(LicensedState.Unlicensed, Manager.LicensedState);
                Assert.True(_app.IsLocked);
                Assert.All(_app.AllCommands, command => Assert.False(command.CanExecute, command.Title));
                Program.Execute(_app.PlayCommand);
                Assert.NotEqual(PlayState.Playing, track.PlayState);
                WaitUntilAnswered();
            }), "enterLicense:", "cancelAction:");

            Assert.Equal(new[] { "Trial Expired" }, shown);
            Assert.False(_app.IsLocked);
            Assert.True(_app.PlayCommand.CanExecute);
        }

        [Theory]
        [InlineData("", "Enter the license key.")]
        [InlineData("not-a-key", "This is not a license key.")]
        [InlineData("well-formed", "This license key is not valid for this email address.")]
        public void RejectedKeysShowTheirValidationTextAndStoreNothing(string key, string expectedText)
        {
            // A well-formed key: 96 Base64 characters, format byte 0; it can't verify.
            if (key == "well-formed")
                key = Convert.ToBase64String(new byte[72]);
            var viewModel = _app.LicenseDetailsViewModel;
            var checkLicensingRaised = false;
            EventHandler onCheck = (s, e) => checkLicensingRaised = true;
            viewModel.CheckLicensing += onCheck;

            Program.OnMain(() =>
            {
                viewModel.Email = "someone@example.com";
                viewModel.LicenseKeyText = key;
                viewModel.AcceptLicenseDetailsEntry();
            });
            viewModel.CheckLicensing -= onCheck;

            Assert.False(viewModel.LicenseIsValid);
            Assert.Equal(expectedText, viewModel.ValidationResultText);
            Assert.False(checkLicensingRaised);
            Assert.Equal(LicenseLoadResultType.NotPresent, Program.Resolve<ILicenseStore>().GetLicense().Type);
            Assert.Equal(LicensedState.Trialing, Manager.LicensedState);
        }
    }
}
