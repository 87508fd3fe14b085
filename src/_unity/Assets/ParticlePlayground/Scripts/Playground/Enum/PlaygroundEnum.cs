/*
 * Declares the option enums for a particle system, covering color and value methods, sources,
 * sorting, events, manipulators, threading, trails and scaling. Every member gets an implicit
 * value that counts up from zero in declaration order. The first member of each enum is therefore
 * its default, and inserting or reordering members renumbers every member after it. Several enums
 * share member names with different numbers, so converting between them has to go by name, not by
 * integer value.
 */
using System;

namespace ParticlePlayground
{
    public enum COLORMETHOD
    {
        Lifetime,
        ParticleArray
    }

    public enum VALUEMETHOD
    {
        Constant,
        RandomBetweenTwoValues
    }

    public enum SOURCEBIRTHMETHOD
    {
        BirthPositions,
        ParticlePositions
    }

    /// <summary>
    /// Eight source kinds, from State at 0 to Spline at 7.
    /// </summary>
    public enum SOURCEC
    {
        State,
        Transform,
        WorldObject,
        SkinnedWorldObject,
        Script,
        Paint,
        Projection,
        Spline
    }

    public enum COLORSOURCEC
    {
        Source,
        LifetimeColor,
        LifetimeColors
    }

    public enum TRANSITIONTYPEC
    {
        Linear,
        EaseIn,
        EaseOut
    }

    public enum COLLISIONTYPEC
    {
        Physics3D,
        Physics2D
    }

    public enum VELOCITYBENDINGTYPEC
    {
        SourcePosition,
        ParticleDeltaPosition
    }

    public enum OVERFLOWMODEC
    {
        SourceTransform,
        World,
        SourcePoint
    }

    public enum LERPTYPEC
    {
        PositionColor,
        Position,
        Color
    }
    
    public enum PIXELMODEC
    {
        Bilinear,
        Pixel32
    }

    public enum BRUSHDETAILC
    {
        Perfect,
        High,
        Medium,
        Low
    }   

    /// <summary>
    /// Custom is the last of eight, at value 7. Scrambled is 0 here and in TARGETSORTINGC but 2 in
    /// MASKSORTINGC.
    /// </summary>
    public enum SORTINGC
    {
        Scrambled,
        ScrambledLinear,
        Burst,
        Linear,
        Reversed,
        NearestNeighbor,
        NearestNeighborReversed,
        Custom
    }

    public enum NEARESTNEIGHBORORIGINMETHOD
    {
        SourcePoint,
        Vector3,
        Transform
    }

    public enum MASKSORTINGC
    {
        Linear,
        Reversed,
        Scrambled
    }

    public enum TARGETSORTINGC
    {
        Scrambled,
        Linear,
        Reversed
    }

    public enum EVENTTYPEC
    {
        Birth,
        Death,
        Collision,
        Time
    }

    public enum EVENTBROADCASTC
    {
        Target,
        EventListeners,
        Both
    }

    public enum EVENTINHERITANCEC
    {
        User,
        Particle,
        Source
    }

    /// <summary>
    /// None is 0, so a zero-initialized value reads as no manipulator.
    /// </summary>
    public enum MANIPULATORTYPEC
    {
        None,
        Attractor,
        AttractorGravitational,
        Repellent,
        Property,
        Combined,
        Vortex
    }

    public enum TrackingMethod
    {
        ManipulatorId,
        ParticleId
    }

    public enum MANIPULATORPROPERTYTRANSITIONC
    {
        None,
        Lerp,
        Linear
    }

    /// <summary>
    /// Eighteen members, from None at 0 to Math at 17. Names shared with MANIPULATORTYPEC carry
    /// other numbers; for example, Vortex is 6 there and 11 here.
    /// </summary>
    public enum MANIPULATORPROPERTYTYPEC
    {
        None,
        Color,
        Velocity,
        AdditiveVelocity,
        Size,
        Target,
        Death,
        Attractor,
        Gravitational,
        Repellent,
        LifetimeColor,
        Vortex,
        MeshTarget,
        SkinnedMeshTarget,
        Turbulence,
        StateTarget,
        SplineTarget,
        Math
    }

    public enum MANIPULATORSHAPEC
    {
        Sphere,
        Box,
        Infinite
    }

    /// <summary>
    /// Matches TRANSITIONTYPEC with Inherit prepended, so Linear is 1 here but 0 there.
    /// </summary>
    public enum INDIVIDUALTRANSITIONTYPEC
    {
        Inherit,
        Linear,
        EaseIn,
        EaseOut
    }

    /// <summary>
    /// None is 0, so the default value selects no turbulence.
    /// </summary>
    public enum TURBULENCETYPE
    {
        None,
        Simplex,
        Perlin
    }

    public enum ONDONE
    {
        Inactivate,
        Destroy
    }

    public enum MINMAXVECTOR3METHOD
    {
        Rectangular,
        RectangularLinear,
        Spherical,
        SphericalLinear
    }

    public enum ThreadMethod
    {
        NoThreads,
        OnePerSystem,
        OneForAll,
        Automatic
    }

    /// <summary>
    /// OnePerSystem and OneForAll keep the same values as in ThreadMethod (1 and 2). This enum has
    /// no Automatic member, and InsideParticleCalculation takes 0.
    /// </summary>
    public enum ThreadMethodComponent
    {
        InsideParticleCalculation,
        OnePerSystem,
        OneForAll
    }

    /// <summary>
    /// Inherit at 0 shifts the other members up by one compared with ThreadMethod, so OnePerSystem
    /// is 2 here but 1 there.
    /// </summary>
    public enum ThreadMethodLocal
    {
        Inherit,
        NoThreads,
        OnePerSystem,
        OneForAll
    }

    public enum ThreadPoolMethod
    {
        ThreadPool,
        PlaygroundPool
    }

    public enum SPLINETARGETMETHOD
    {
        SplineTime,
        ParticleTime
    }

    public enum MATHMANIPULATORTYPE
    {
        Sin,
        Cos,
        Lerp,
        Add,
        Subtract
    }

    public enum MATHMANIPULATORPROPERTY
    {
        Size,
        Rotation,
        Velocity,
        Position
    }

    /// <summary>
    /// None is 0, so the default value applies no clamping.
    /// </summary>
    public enum MATHMANIPULATORCLAMP
    {
        None,
        ClampInValue,
        ClampOutValue
    }

    public enum TrailRenderMode
    {
        Billboard,
        Horizontal,
        Vertical,
        CustomRenderScale
    }

    /// <summary>
    /// TrailUvMode and TrailColorMode have identical members and values but remain distinct types.
    /// </summary>
    public enum TrailUvMode
    {
        Lifetime,
        PointArray
    }

    public enum TrailColorMode
    {
        Lifetime,
        PointArray
    }

    public enum FrameType
    {
        Start,
        Middle,
        End
    }

    public enum ScaleMethod
    {
        Local,
        Lossy
    }
}
