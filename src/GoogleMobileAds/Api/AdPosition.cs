namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Enumeration for positions of the ad in the view.
    /// </summary>
    public enum AdPosition
    {
        /// <summary>
        /// Values are implicit, so reordering members changes their integers; Top is 0.
        /// </summary>
        Top,
        Bottom,
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight,
        Center
    };
}
