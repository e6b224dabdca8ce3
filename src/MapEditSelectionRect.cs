/*
 * Caches the main camera and hides the selection rectangle on Start.
 */
using UnityEngine;


public class MapEditSelectionRect : MonoBehaviour {
    public Transform rectTransform;

    Camera gameCamera;
    
	
    // Use this for initialization
    void Start () {
        gameCamera = Camera.main;
		rectTransform.gameObject.SetActive(false);
    }
	
    void UpdateRect(Vector3 screenStartPt, Vector3 screenEndPt) {
        
    }
}
