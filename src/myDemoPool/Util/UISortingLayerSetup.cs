/*
 * Moves every descendant renderer, though not this object's own, to a sorting layer and offsets
 * its sorting order by SortingOrder. With Once, the pass runs in Start and the component removes
 * itself; otherwise it runs when UpdateLayers is called.
 */
using UnityEngine;
using System.Collections.Generic;

public class UISortingLayerSetup : MonoBehaviour {
	public bool Once;

	public int SortingLayerID;
	public int SortingOrder;

	public string SortingLayerName;

	public bool IgnoreUIMask = true;

	private Dictionary<Renderer, int> _renderToOrder = new Dictionary<Renderer, int>();
	// Use this for initialization
	void Start () {
		if(Once){
			CheckRenderersInChildren(this.gameObject);
			Destroy(this);
		}
	}

	private void CheckRenderersInChildren(GameObject obj){
		int Count = obj.transform.childCount;
		for(int i=0; i < Count; ++i){
			Transform child = obj.transform.GetChild(i);
			
			CheckRenderersInChildren(child.gameObject);
			
			if(child.renderer != null){
				if(IgnoreUIMask){
					if(child.renderer.sharedMaterials.Length > 0){
						if(child.renderer.sharedMaterials[0].name == "DepthMask"){
							continue;
						}
					}
				}
				
				// Original orders are remembered per renderer, so repeated passes do not add up:
				// an original 3 with SortingOrder 10 becomes 13 on every pass, not 23. Later
				// passes also skip the layer assignment.
				if(_renderToOrder.ContainsKey(child.renderer)){
					child.renderer.sortingOrder = _renderToOrder[child.renderer] + SortingOrder;
					continue;
				}else{
					_renderToOrder[child.renderer] = child.renderer.sortingOrder;
				}
				
				child.renderer.sortingLayerID = SortingLayerID;
				child.renderer.sortingOrder = child.renderer.sortingOrder + SortingOrder;
			}
		}
	}

	public void UpdateLayers(){
		CheckRenderersInChildren(gameObject);
	}
}
