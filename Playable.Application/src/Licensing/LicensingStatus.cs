/*
 * Wraps one validation result so the status provider can return it.
 */
namespace Playable.Application.Licensing;

public class LicensingStatus
{
    public LicensingStatus(LicenseValidationResult validationResult)
    {
        ValidationResult = validationResult;
    }

    public LicenseValidationResult ValidationResult { get; }
}
