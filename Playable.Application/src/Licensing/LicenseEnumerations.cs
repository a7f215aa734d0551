namespace Playable.Application.Licensing
{
    /// <summary>
    /// Outcome of checking a license file, including whether it matches this application's
    /// credentials.
    /// </summary>
    public enum LicenseValidationResult
    {
        /// <summary>
        /// Value is returned when the license file is not found.
        /// </summary>
        NoLicense,

        /// <summary>
        /// Value is returned when the license file is valid wth the current policy.
        /// </summary>
        Valid,

        /// <summary>
        /// Value is returned when the license file is found, but the file fails
        /// validation.
        /// </summary>
        Invalid,

        /// <summary>
        /// Value is returned when the license file is present and valid, but does
        /// not match the credentials of this application.
        /// </summary>
        Incompatible
    }

    /// <summary>
    /// Outcome of loading a license file from storage. A missing file is reported as NotPresent,
    /// not as an error.
    /// </summary>
    public enum LicenseLoadResultType
    {
        /// <summary>
        /// Value is returned when the license file is loaded successfully.
        /// </summary>
        Success,

        /// <summary>
        /// Value is returned when the license file is not found.
        /// </summary>
        NotPresent,

        /// <summary>
        /// Value is returned when the license file is file fails validation.
        /// </summary>
        ValidationError
    }

    /// <summary>
    /// Outcome of creating a license from entered details. There is no NotPresent case, because the
    /// details are supplied directly.
    /// </summary>
    public enum LicenseCreationResultType
    {
        /// <summary>
        /// Value is returned when the license file is created successfully.
        /// </summary>
        Success,

        /// <summary>
        /// Value is returned when the license file fails validation.
        /// </summary>
        ValidationError
    }

    /// <summary>
    /// Collapsed view of a license: Invalid covers both failed validation and incompatibility with
    /// the policy.
    /// </summary>
    public enum LicenseValidity
    {
        /// <summary>
        /// Value is returned when the license file is not present or not loaded.
        /// </summary>
        NotPresent,

        /// <summary>
        /// Value is returned when the license file is present and valid with the
        /// current policy.
        /// </summary>
        Valid,

        /// <summary>
        /// Value is returned when the license file is present, but fails validation
        /// or is not compatible with the current policy.
        /// </summary>
        Invalid
    }

    /// <summary>
    /// NotChecked keeps "not yet compared" apart from "compared and incompatible".
    /// </summary>
    public enum LicenseCompatibility
    {
        /// <summary>
        /// Value is returned when the license file has not been compared to the
        /// current policy requirements.
        /// </summary>
        NotChecked,

        /// <summary>
        /// Value is returned when the license file is compatible with the policy
        /// requirements.
        /// </summary>
        Compatible,

        /// <summary>
        /// Value is returned when the license file is not compatible with the policy
        /// requirements.
        /// </summary>
        Incompatible
    }

    /// <summary>
    /// Result of checking the identity stored in a license. Needed means the user must enter their
    /// details again.
    /// </summary>
    public enum IdentityVerificationState
    {
        /// <summary>
        /// Value is returned when the identity has not been evaluated.
        /// </summary>
        NotChecked,

        /// <summary>
        /// Value is returned when the identity (as contained in the license file) is
        /// valid (and not too many machines are using this license).
        /// </summary>
        Valid,

        /// <summary>
        /// Value is returned when the identity is not accepted. The user will be
        /// prompted to re-enter identification details.
        /// </summary>
        Needed
    }

    /// <summary>
    /// Summarises the const used effectively on application launch to determine
    /// whether to invoke the purchase dialog, or to allow the user to continue.
    /// </summary>
    public enum LicensedState
    {
        /// <summary>
        /// Default value, before licensing has been evaluated.
        /// </summary>
        Unknown,
        Trialing,
        Unlicensed,
        Licensed
    }
}
