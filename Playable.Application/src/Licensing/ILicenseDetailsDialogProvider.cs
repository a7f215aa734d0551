/*
 * Shows the dialog that displays license details.
 */
namespace Playable.Application.Licensing
{
    public interface ILicenseDetailsDialogProvider
    {
        void ShowDialog();
    }
}
