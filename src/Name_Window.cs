/*
 * Inspector-serializable dictionary from string names to Window entries.
 */
using UnityEngine;
using System;
using RotaryHeart.Lib.SerializableDictionary;

[Serializable]
public class Name_Window: SerializableDictionaryBase<string, Window>
{
}
