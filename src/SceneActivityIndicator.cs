using UnityEngine;

public class SceneActivityIndicator : MonoBehaviour {

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    void OnEnable()
    {
        // Moving to the last sibling makes this indicator draw above every other child of its
        // parent each time it is enabled.
        transform.SetAsLastSibling();      
    }
}
