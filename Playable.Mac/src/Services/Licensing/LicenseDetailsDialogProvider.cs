/*
 * Shows a newly created license-details dialog modally each time it is asked.
 */
using Playable.Application.Licensing;
using Playable.Mac.Views.LicenseDetails;

namespace Playable.Mac.Services.Licensing
{
    public class LicenseDetailsDialogProvider : ILicenseDetailsDialogProvider
    {
        public void ShowDialog()
        {
            var dialog = new LicenseDetailsDialog();
            dialog.ShowModal();
        }
    }
}
