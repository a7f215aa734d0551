namespace Playable.Application.Licensing;

/// <summary>
/// License is set only when Type is Success.
/// </summary>
public class LicenseLoadResult
{
    public LicenseLoadResult(LicenseLoadResultType type, ILicense license = null)
    {
        Type = type;
        License = license;
    }

    public LicenseLoadResultType Type { get; }
    public ILicense License { get; }
}
