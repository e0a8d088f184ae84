/*
 * Sets the sorting order of renderers from a marker collider above the object. Start uses the
 * assigned renderers, or all child renderers when none are assigned, and records their starting
 * orders. Each Update casts a ray upward from height 98, 9 units long. When the ray hits a
 * collider other than the last one, Update parses the number after the last underscore in its name
 * and applies that number plus orderOffset to each renderer.
 */
using UnityEngine;

public class SetSortingOrder : MonoBehaviour
{
	public Renderer[] RendererList;
	public int orderOffset;
	int[] primitiveSortingOrder;
	Collider CurrentOrderTag;

	void Start ()
	{
		if (RendererList == null || RendererList.Length == 0) {
			RendererList = GetComponentsInChildren<Renderer> ();
		}
		primitiveSortingOrder = new int[RendererList.Length];
		for (int i = RendererList.Length - 1; i >= 0; i--) {
			primitiveSortingOrder [i] = RendererList [i].sortingOrder;
		}
	}

	void Update ()
	{
		RaycastHit info;
		var pos = this.transform.position;
		// The ray keeps the object's x and z and starts at y 98, so it reaches up to y 107.
		pos.y = 98;
		Ray ray = new Ray (pos, Vector3.up);
		if (Physics.Raycast (ray, out info, 9) && CurrentOrderTag != info.collider) {
			CurrentOrderTag = info.collider;
			int order = 0;
			
			// For example a collider named "Order_12" with orderOffset 3 gives 15; a name without
			// a numeric suffix changes nothing but is still remembered, so it isn't parsed again.
			string[] parts = ((Object)CurrentOrderTag).name.Split ('_');
			string last = parts.Length >= 1 ? parts [parts.Length - 1] : "null";
			if (int.TryParse (last, out order)) {
				for (int i = RendererList.Length - 1; i >= 0; i--) {
					// Null entries are skipped.
					if (RendererList [i] != null) {
						RendererList [i].sortingOrder = order + orderOffset;
					}
				}
			}
			
		}
	
	}
}
