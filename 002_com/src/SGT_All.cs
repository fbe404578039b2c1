/*
 * Groups several option enums. The square sizes double at each step from 32 to 2048, and each
 * member's value is the number in its name.
 */
using UnityEngine;

public enum SGT_SquareSize
{
    Square32 = 32,

    Square64 = 64,

    Square128 = 128,

    Square256 = 256,

    Square512 = 512,

    Square1024 = 1024,

    Square2048 = 2048
}

public enum SGT_ShaderUsage
{
    NeverEnabled,

    SometimesEnabled,

    AlwaysEnabled
}

public enum SGT_ShadowOccluder
{
    Ring,

    Planet
}

public enum SGT_StarfieldDistribution
{
    OnSphere,

    OnDome,

    OnCircle,

    OnCube,

    InSphere,

    InDome,

    InCircle,

    InCube,

    EllipticalGalaxy
}

public enum SGT_SurfaceConfiguration
{
    Sphere,

    Cube
}
