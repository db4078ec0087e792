/*
 * Describes the JSON layout read with JsonUtility: panel lists for three groups plus general data,
 * with helpers that turn raw strings into numbers and colors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class GameData
{
    public PanelsData panels;
    public GeneralData general;
}

[Serializable]
public class GeneralData
{
    public string locked_panels;
    public List<int> LockedPanels
    {
        // Parsed again on each access, so "1,4,7" gives [1, 4, 7]; a non-numeric entry throws.
        get { return locked_panels.Split(',').Select(int.Parse).ToList(); }
    }
}

[Serializable]
public class PanelsData
{
    public PanelData[] panel_3;
    public PanelData[] panel_4;
    public PanelData[] panel_5;
}

[Serializable]
public class PanelData
{
    public string filename;
    public byte kPanelItemType;
    public string[] colors;
    public byte colorIndex;

    public Color[] Colors
    {
        get
        {
            var _colors = new Color[colors.Length];
            for (int i = 0; i < _colors.Length; i++)
            {
                // Each entry is "R G B" in the range 0–255, so "255 51 0" gives (1, 0.2, 0) with
                // alpha 1.
                var rgb = colors[i].Split(' ').Select(s => int.Parse(s) / 255f).ToArray();
                _colors[i] = new Color(rgb[0], rgb[1], rgb[2]);
            }
            return _colors;
        }
    }

}
