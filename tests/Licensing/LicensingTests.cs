using System;
using System.Linq;
using Playable.Application.Licensing;
using Playable.Application.Licensing.LicenseDetails;
using Playable.Application.Licensing.Trial;
using Playable.Common.DependencyInjection;
using Xunit;

namespace Playable.Tests.Licensing
{
    public class LicensingTests
    {
        private readonly DependencyContainer _container = LicensingContainer.Create();

        private TestAppRunInfoStore[] Stores => ((TestAppRunInfoStoreProvider) _container.Resolve<IAppRunInfoStoreProvider>()).Stores;
        private TestTrialDialogProvider TrialDialogs => (TestTrialDialogProvider) _container.Resolve<ITrialDialogProvider>();

        [Fact]
        public void FirstStartBeginsTheTrialAndWritesTheFirstRunDateToEveryStore()
        {
            var manager = _container.Resolve<IApplicationLicenceManager>();

            manager.CheckLicensing();

            Assert.Equal(LicensedState.Trialing, manager.LicensedState);
            Assert.False(manager.IsLocked);
            Assert.Empty(TrialDialogs.Shown);
            var firstRun = Stores[0].Value;
            Assert.InRange(firstRun.Value, DateTime.UtcNow.AddMinutes(-1), DateTime.UtcNow);
            Assert.All(Stores, store => Assert.Equal(firstRun, store.Value));
        }

        [Theory]
        [InlineData(0, LicensedState.Trialing, false, null)]
        [InlineData(3, LicensedState.Trialing, false, "Reminder")]
        [InlineData(8, LicensedState.Unlicensed, true, "Expired")]
        public void TrialStateFollowsTheDaysSinceTheFirstRun(int daysAgo, LicensedState expectedState, bool expectedLocked, string expectedDialog)
        {
            Stores[1].Value = DateTime.UtcNow.AddDays(-daysAgo);
            var manager = _container.Resolve<IApplicationLicenceManager>();

            manager.CheckLicensing();

            Assert.Equal(expectedState, manager.LicensedState);
            Assert.Equal(expectedLocked, manager.IsLocked);
            Assert.Equal(expectedDialog, TrialDialogs.Shown.SingleOrDefault());
        }

        [Fact]
        public void TheEarliestStoredFirstRunDateWinsAndIsRestoredToEveryStore()
        {
            var earliest = DateTime.UtcNow.AddDays(-6);
            Stores[0].Value = DateTime.UtcNow;
            Stores[2].Value = earliest;

            var firstRun = _container.Resolve<IAppRunInfoProvider>().FirstRunDateTime;

            Assert.Equal(earliest, firstRun);
            Assert.All(Stores, store => Assert.Equal(earliest, store.Value));
            Assert.Equal(LicensedState.Trialing, _container.Resolve<ILicensingStatusProvider>().GetLicensedState());
        }

        [Fact]
        public void TrialDialogButtonsBuyEnterContinueAndExit()
        {
            var trialViewModel = _container.Resolve<ITrialViewModel>();
            var exitRequested = false;
            trialViewModel.ExitApplicationRequested += (s, e) => exitRequested = true;

            trialViewModel.RequestBuyLicense();
            trialViewModel.EnterLicenseDetails();
            trialViewModel.ContinueTrial();
            trialViewModel.ExitApplication();

            Assert.Equal("https://brivotro.com/playable/buy", ((TestUrlLauncher) _container.Resolve<IUrlLauncher>()).Launched.Single());
            Assert.Equal(1, ((TestLicenseDetailsDialogProvider) _container.Resolve<ILicenseDetailsDialogProvider>()).ShowCount);
            Assert.Equal(new[] { "Dismissed", "Dismissed" }, TrialDialogs.Shown);
            Assert.True(exitRequested);
            Assert.Contains("7 days", trialViewModel.TrialReminderMessage);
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
            var viewModel = _container.Resolve<ILicenseDetailsViewModel>();
            var checkLicensingRaised = false;
            viewModel.CheckLicensing += (s, e) => checkLicensingRaised = true;

            viewModel.Email = "someone@example.com";
            viewModel.LicenseKeyText = key;
            viewModel.AcceptLicenseDetailsEntry();

            Assert.False(viewModel.LicenseIsValid);
            Assert.Equal(expectedText, viewModel.ValidationResultText);
            Assert.False(checkLicensingRaised);
            Assert.Equal(LicenseLoadResultType.NotPresent, _container.Resolve<ILicenseStore>().GetLicense().Type);
        }
    }
}
