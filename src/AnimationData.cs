using System;

/// <summary>
/// Face animation frames read from JSON: for each animation the sprite names of its frames, such as
/// "character01_blink_00.png".
/// </summary>
[Serializable]
public class AnimationData
{
    public FaceAnimations animations;
}

[Serializable]
public class FaceAnimations
{
    public AnimationFrames surprised;
    public AnimationFrames eyebrows;
    public AnimationFrames hairDry;
    public AnimationFrames relaxing;
    public AnimationFrames blink;
    public AnimationFrames happy;
}

[Serializable]
public class AnimationFrames
{
    public string[] frames;
}
