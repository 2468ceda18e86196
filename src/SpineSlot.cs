/*
 * Property attribute holding a name prefix, a data field and a containsBoundingBoxes flag,
 * defaulting to empty strings and false.
 */
using UnityEngine;

public class SpineSlot : PropertyAttribute {
	public bool containsBoundingBoxes = false;
	public string startsWith = string.Empty;
	public string dataField = string.Empty;

	public SpineSlot (string startsWith = "", string dataField = "", bool containsBoundingBoxes = false) {
		this.startsWith = startsWith;
		this.dataField = dataField;
		this.containsBoundingBoxes = containsBoundingBoxes;
	}
}
