/*
 * Choices for trimming, border mode and border size, where border sizes run from none through one
 * pixel to 50 percent.
 */
using UnityEngine;

public enum SGT_PackerTrim
{
    None,
    Transparent,
    Colour,
    Auto
}

public enum SGT_PackerBorder
{
    Transparent,
    Clamp,
    Repeat
}

public enum SGT_PackerBorderSize
{
    None,
    OnePixel,
    TenPercent,
    TwentyPercent,
    ThirtyPercent,
    FourtyPercent,
    FiftyPercent
}
