/// <summary>
/// A single editor step that can be done and then undone.
/// </summary>
public interface LevelAction
{
    void Do();
    void UnDo();
}
