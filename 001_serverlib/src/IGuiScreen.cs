/// <summary>
/// A screen drawn by OnGui, which receives an animation time as a float.
/// </summary>
public interface IGuiScreen {
    void OnGui(float animTime);
}
