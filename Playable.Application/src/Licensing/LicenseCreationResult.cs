namespace Playable.Application.Licensing;

/// <summary>
/// License is set only when Type is Success.
/// </summary>
public class LicenseCreationResult
{
    public LicenseCreationResult(LicenseCreationResultType type, ILicense license = null)
    {
        Type = type;
        License = license;
    }

    public LicenseCreationResultType Type { get; }
    public ILicense License { get; }
}
