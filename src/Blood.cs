/*
 * Destroys its GameObject once terminateTimer seconds of game time have run out.
 */
using UnityEngine;

public class Blood : MonoBehaviour {
    public float terminateTimer;
    void Start () {
	
	}

	void Update () {
        terminateTimer -= Time.deltaTime;
        if (terminateTimer <= 0)
        {
            Destroy(this.gameObject);
        }
	}
}
