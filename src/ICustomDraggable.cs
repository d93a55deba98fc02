/// <summary>
/// An item of a scrolled selector panel. CustomDraggableItem sends these as messages to its
/// object as the item moves in and out of the panel's clipping and as the panel scrolls.
/// </summary>
public interface ICustomDraggable
{
    /// <summary>
    /// The item left the visible part of the panel.
    /// </summary>
    void OutOfPanelAction();

    /// <summary>
    /// The item came back into the visible part of the panel.
    /// </summary>
    void InPanelAction();

    void OnVerticalScroll();

    void OnHorizontalScroll();

    /// <summary>
    /// The item is on the panel's edge; borderRatio is the share of it still inside.
    /// </summary>
    void InBorder(float borderRatio);

    /// <summary>
    /// Sent every frame while the item is shown, to refresh its content.
    /// </summary>
    void NeedUpdate();
}
