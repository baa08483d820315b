/*
 * Shrinks the rock as fallingCounter counts down in seconds. At 1 or below, the rock replaces
 * itself with totemPrefab at its position and under its parent.
 */
using UnityEngine;

public class FallingRock : MonoBehaviour {
    public GameObject totemPrefab;
    public float fallingCounter;
    
    void Start () {
        // The first Update overwrites this scale with Vector3.one·fallingCounter.
        transform.localScale *= fallingCounter;
	}
	
	void Update () {
        fallingCounter -= Time.deltaTime;
        transform.localScale = Vector3.one * fallingCounter;
        if (fallingCounter <= 1)
        {
            GameObject totem = Instantiate(totemPrefab,transform.position,Quaternion.identity) as GameObject;
            totem.transform.parent = transform.parent;
            Destroy(this.gameObject);
        }
	}
}
