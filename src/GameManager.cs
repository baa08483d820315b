using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the flock's agents and the point they steer to; both are set in the inspector.
/// </summary>
public class GameManager : MonoBehaviour {

    public static GameManager instance;
    public List<Agent> agents = new List<Agent>();
    public Vector3 targetPos;

    void Awake () {
        instance = this;
    }
}
