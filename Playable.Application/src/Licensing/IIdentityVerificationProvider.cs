/*
 * Declares the check for whether a licence needs identity verification, with an implementation
 * that never asks for it.
 */
namespace Playable.Application.Licensing;

public interface IIdentityVerificationProvider
{
    bool IdentityVerificationNeeded(ILicense license);
}

public class IdentityVerificationProvider : IIdentityVerificationProvider
{
    public bool IdentityVerificationNeeded(ILicense license)
    {
        // The licence is ignored, so every licence reports that no verification is needed.
        return false;
    }
}

public class IdentityKey
{
}
