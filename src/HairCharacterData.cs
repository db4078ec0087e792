/*
 * Wraps an array in an object so JsonUtility can parse it.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

[Serializable]
public class HairCharacterData
{
    public HairCharacter[] data;
}
