namespace TinyEngine
{
    /// <summary>
    /// Specifies the direction the animation.
    /// </summary>
    public enum AnimationDirection
    {
        /// <summary>
        /// Forward is the default value, so AnimatedSprite.AnimationDirection reads Forward before
        /// any animation is played.
        /// </summary>
        Forward,
        Backward
    }
}
