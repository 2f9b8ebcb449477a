/*
 * Inspector attributes for marking fields: the skin and animation ones each store startsWith and
 * dataField strings set through their constructors.
 */
using UnityEngine;

public class SpineSkin : PropertyAttribute {
	public string startsWith = string.Empty;
	public string dataField = string.Empty;

	public SpineSkin (string startsWith = "", string dataField = "") {
		this.startsWith = startsWith;
		this.dataField = dataField;
	}
}

public class SpineAnimation : PropertyAttribute {
	public string startsWith = string.Empty;
	public string dataField = string.Empty;

	public SpineAnimation (string startsWith = "", string dataField = "") {
		this.startsWith = startsWith;
		this.dataField = dataField;
	}
}

/// <summary>
/// Holds no settings; the attribute alone marks the field.
/// </summary>
public class SpineAtlasRegion : PropertyAttribute {
}
