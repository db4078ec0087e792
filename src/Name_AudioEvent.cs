/*
 * Maps event names to sound configs: each event holds simultaneous tracks, and each track is an
 * array of AudioConfig step entries.
 */
using UnityEngine;
using System;
using RotaryHeart.Lib.SerializableDictionary;

[Serializable]
public class Name_AudioEvent: SerializableDictionaryBase<string, AudioSimultaneousConfigCollection>
{
}

[Serializable]
public class AudioSimultaneousConfigCollection
{
	public AudioStepConfigCollection[] simultaneousConfigs;
}

[Serializable]
public class AudioStepConfigCollection
{
	public AudioConfig[] stepConfigs;
}
