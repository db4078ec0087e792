/*
 * A serializable record of one hair strand, stored as raw bytes, numbers and a position string.
 * Read-only properties turn these fields into engine types.
 */
using UnityEngine;
using System;
using System.Globalization;
using System.Linq;

[Serializable]
public class HairCharacter {
	public byte r,g,b;
	public int colorIndex;
	public string position;
	public float rotation;
	public int length;
	public int state;
	public int style;
	public bool isFront;
	
	public Quaternion Rotation{
		get{ 
			// Reverses the stored angle: a rotation of 90 becomes a Z Euler angle of 270.
			return Quaternion.Euler (0,0,360-rotation);
		}
	}
	
	public Vector2 Position{
		get { 
			// Expects text such as "{1.5, 2}". The braces become spaces, the text is split on
			// commas and parsed with the invariant culture, and the values are doubled, giving (3,
			// 4). At least two numbers are needed.
			var coordinates = position.Replace('{',' ').Replace('}',' ').Split(',').Select( num => float.Parse(num.Trim(), CultureInfo.InvariantCulture)).ToArray();
			return new Vector2 (coordinates[0]*2f,coordinates[1]*2f);
		}
	}
	
	public Color Color{
		get{ 
			return new Color(r/255f, g/255f, b/255f);
		}
	}
	
	public Hair.CurlState Style {
		get {
			return (Hair.CurlState)style;
		}
	}
	
}
