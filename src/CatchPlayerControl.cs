using UnityEngine;

public class CatchPlayerControl : MonoBehaviour {

    public float speed;

	void Start () {
	
	}
	
	void Update () {
        // Touches on UI elements are ignored so pressing a button does not also move the catcher;
        // a touch is asked for by its fingerId, the mouse by -1.
        if (!UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(Input.touchCount > 0 ? Input.GetTouch(0).fingerId : -1))
        {
            if (Input.GetMouseButton(0))
            {
                // A press exactly on the centre column moves neither way.
                if (Input.mousePosition.x < Screen.width / 2f) // MOBILE ICIN DOKUNMA SOL
                {
                    // The bound is checked before the step, so the catcher can overshoot ±1.68 by
                    // up to one frame's movement.
                    if (transform.position.x >= -1.68f)
                        transform.position -= new Vector3(1, 0, 0) * Time.deltaTime * speed;
                }
                else if (Input.mousePosition.x > Screen.width / 2f) // MOBILE ICIN DOKUNMA SAG
                {
                    if (transform.position.x <= 1.68f)
                        transform.position += new Vector3(1, 0, 0) * Time.deltaTime * speed;
                }
            }
        }
	}
}
