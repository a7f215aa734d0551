/*
 * Dialog that hosts the license details view controller and adds no members, so all of its
 * behavior comes from that controller and the base Dialog.
 */
using AppKit;
using CoreGraphics;
using Foundation;
using Playable.Common.DependencyInjection;
using Playable.Application.Licensing.LicenseDetails;
using Playable.Application.Users;
using Playable.Mac.Controls.Dialogs;

namespace Playable.Mac.Views.LicenseDetails
{
    public class LicenseDetailsDialog : Dialog<LicenseDetailsViewController>
    {
    }
}
