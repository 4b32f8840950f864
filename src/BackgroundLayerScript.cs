/*
 * Lays randomly chosen background prefabs left to right under this layer until their combined
 * extent reaches the requested length, separated by random gaps. Prefabs are drawn without
 * replacement from a working copy of the pool, which is refilled once it runs out.
 */
using UnityEngine;
using System.Collections.Generic;

public class BackgroundLayerScript : MonoBehaviour {

	public float minGap;
	public float maxGap;    

	public List<GameObject> imageList;

	private List<GameObject> currentImageList;
	private float currentLength = 0.0f;
	private int lastImage = -1;

	public void ConstructImages(float iLength) {
		currentLength = 0.0f;
		lastImage = -1;

		currentImageList = new List<GameObject>(imageList);

		while (currentLength < iLength) {
			if (currentImageList.Count <= 0) {
				// Refilling only when the copy is empty means no prefab repeats until every one
				// has been used.
				currentImageList.Clear();
				currentImageList.AddRange(imageList);
			}

			int next = Random.Range(0, currentImageList.Count);
			GameObject go = Instantiate(currentImageList[next], Vector3.zero, Quaternion.identity) as GameObject;
			go.transform.parent = transform;

			BackgroundImageScript bs = go.GetComponent<BackgroundImageScript>();  
			float gap = Random.Range(minGap, maxGap);

			Vector3 go_pos = new Vector3(currentLength + gap + (bs.GetWidth() / 2f),
						bs.useSetY ? bs.setY : Random.Range(bs.minY, bs.maxY),
						0.0f);
			go.transform.localPosition = go_pos;

			// The next image starts after this one's right edge. For example, with length 0, gap 2
			// and width 4, the centre is at x=4 and the length becomes 6.
			currentLength = go_pos.x + (bs.GetWidth() / 2f);
			currentImageList.RemoveAt(next);
		} 
	}
}
