/*
 * Inspector-serializable dictionary from integer keys to GameParam entries.
 */
using UnityEngine;
using System;
using RotaryHeart.Lib.SerializableDictionary;

[Serializable]
public class GameID_PromoGmae: SerializableDictionaryBase<int, GameParam>
{
}
