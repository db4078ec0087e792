/*
 * Inspector-serializable dictionary from string names to integer values.
 */
using System;
using RotaryHeart.Lib.SerializableDictionary;

[Serializable]
public class Name_Back_Scene : SerializableDictionaryBase<string, int>
{
}
