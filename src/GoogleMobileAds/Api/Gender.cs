namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Enumeration representing gender.
    /// </summary>
    public enum Gender
    {
        /// <summary>
        /// Values are implicit; Unknown is 0, the default for an unset field.
        /// </summary>
        Unknown,
        Male,
        Female
    };
}
