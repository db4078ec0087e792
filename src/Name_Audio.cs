/*
 * Inspector-serializable dictionary from string names to AudioClip assets.
 */
using UnityEngine;
using System;
using RotaryHeart.Lib.SerializableDictionary;

[Serializable]
public class Name_Audio: SerializableDictionaryBase<string, AudioClip>
{
}
