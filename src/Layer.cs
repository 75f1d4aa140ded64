using UnityEngine;

/// <summary>
/// General constants of the game
/// </summary>
public static class Layer
{
    /// <summary>
    /// Common rendering layer
    /// </summary>
    public static readonly int LayerDefault = LayerMask.NameToLayer("Default");

    /// <summary>
    /// Common rendering layer, ignored by raycast
    /// </summary>
    public static readonly int LayerIgnoreRaycast = LayerMask.NameToLayer("Ignore Raycast");
    /// <summary>
    /// Rendering layer of rectangles
    /// </summary>
    public static readonly int LayerCube = LayerMask.NameToLayer("Cube");
    /// <summary>
    /// Rendering layer of lateral tiles (used for highlighting the selected rectangle)
    /// </summary>
    public static readonly int LayerLateralTile = LayerMask.NameToLayer("LateralTile");
    /// <summary>
    /// Rendering layer of the playground image possibility shapes
    /// </summary>
    public static readonly int LayerGridCube = LayerMask.NameToLayer("GridCube");
    /// <summary>
    /// Rendering layer of the playground image tiles
    /// </summary>
    public static readonly int LayerTile = LayerMask.NameToLayer("Tile");

    /// <summary>
    /// Rendering layers of rectangles and tiles
    /// </summary>
    public static readonly int DefaultCubeMask = 1 << LayerDefault | 1 << LayerCube | 1 << LayerLateralTile;

    /// <summary>
    /// Rendering layer of the playground image possibility shapes
    /// </summary>
    public static readonly int GridCubeMask = 1 << LayerGridCube;

    /// <summary>
    /// These values must match tag names defined in the Unity project. A string that matches no tag
    /// never matches any object.
    /// </summary>
    public static class Tags
    {
        /// <summary>
        /// Front view tag
        /// </summary>
        public const string ViewFront = "ViewFront";
        /// <summary>
        /// Top view tag
        /// </summary>
        public const string ViewTop = "ViewTop";
        /// <summary>
        /// Left view tag
        /// </summary>
        public const string ViewLeft = "ViewLeft";
        /// <summary>
        /// Back view tag
        /// </summary>
        public const string ViewBack = "ViewBack";
        /// <summary>
        /// Bottom view tag
        /// </summary>
        public const string ViewBottom = "ViewBottom";
        /// <summary>
        /// Right view tag
        /// </summary>
        public const string ViewRight = "ViewRight";
    }
}
