/*
 * Property attributes for Spine skins, animations and atlas regions. The skin and animation
 * attributes each hold a name prefix and a data field name, and both default to empty strings. The
 * atlas region attribute takes no settings.
 */
using Spine;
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

public class SpineAtlasRegion : PropertyAttribute {
	public SpineAtlasRegion () {
	}
}
