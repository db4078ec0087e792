using System;

/// <summary>
/// One step of a sound event: the clip name and how loud and how high it plays.
/// </summary>
[Serializable]
public class AudioConfig
{
    public string audioClipId;
    public float volume = 1f;
    public float pitch = 1f;
}
