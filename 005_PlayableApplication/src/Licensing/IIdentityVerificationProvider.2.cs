namespace Playable.Application.Licensing
{
    public interface IIdentityVerificationProvider
    {
        /// <summary>
        /// Decides whether the license holder must confirm their identity again.
        /// </summary>
        bool IdentityVerificationNeeded(ILicense license);
    }
}
