namespace UnityClient.GUI_Scripts
{
    /// <summary>When a DraggableButton sends its message to the target.</summary>
    public enum Trigger
    {
        /// <summary>
        /// Values run from 0 upward in declaration order, so inserting one renumbers the later
        /// members.
        /// </summary>
        OnClick,
        OnMouseOver,
        OnMouseOut,
        OnPress,
        OnRelease,
        OnDoubleClick,
    }
}
