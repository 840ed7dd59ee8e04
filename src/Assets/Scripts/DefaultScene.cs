/*
 * Stores an inspector-editable list of entries, each with a parent Transform, a prefab name and a
 * local position. The component only holds this list.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class DefaultScene : MonoBehaviour {

	public List<DefaultEntry> defaultList = new List<DefaultEntry>();

	[Serializable]
	public class DefaultEntry{
		public Transform parent;
		public string prefab;
		public Vector3 localPosition;

		public DefaultEntry(Transform parent, string prefab, Vector3 localPosition){
			this.parent = parent;
			this.prefab = prefab;
			this.localPosition = localPosition;
		}
	}
}
