/*
 * Serializable shape of data holding two integer id arrays under Games.
 */
using RotaryHeart.Lib.SerializableDictionary;
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class MoreGamesData
{
    public IdsData Games;
}

[Serializable]
public class IdsData
{
    public int[] show_popapp;
    public int[] list;
}
