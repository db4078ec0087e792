/*
 * Inspector-serializable dictionary from integer keys to Vector2 values.
 */
using UnityEngine;
using System;
using RotaryHeart.Lib.SerializableDictionary;

[Serializable]
public class Index_Offset: SerializableDictionaryBase<int, Vector2>
{
}
