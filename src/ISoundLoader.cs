/// <summary>
/// A scene object that loads and unloads its own sounds.
/// </summary>
public interface ISoundLoader
{
    void LoadSounds();
    void UnloadSounds();
    bool KeepSounds();
}
