/*
 * Steers each agent of GameManager.instance.agents toward GameManager.instance.targetPos on every
 * physics step. Three unit vectors are combined: one toward the target, one toward the mean
 * position of the other agents closer than neighborhood, and one away from their mean offset,
 * weighted by seperationDistance. The sum is scaled by speed and the frame time and applied as an
 * impulse on the Rigidbody2D. The velocity is zeroed instead when the agent is within
 * startMovingDistance of the target or has moved closer to it since the last step. SpawnBlood
 * drops one random prefab from bloods at the agent's position.
 */
using UnityEngine;

public class Agent : MonoBehaviour {
    public float neighborhood,seperationDistance,startMovingDistance;
    public Rigidbody2D rigidbody;
    public float oldDistance = 0;
    public float speed;
    public GameObject[] bloods;


	// Use this for initialization
	void Start () {
        // A negative start value means the test "old distance greater than current distance"
        // cannot pass on the first step, because real distances are never below zero.
        oldDistance =-1000;
        rigidbody = transform.GetComponent<Rigidbody2D>();
	}
	
	// FixedUpdate is called every fixed physics step
	void FixedUpdate () {
        Vector3 toTarget = Vector3.zero;
        Vector3 cohesion = Vector3.zero;
        Vector3 seperation = Vector3.zero;
        int n = 0;
        foreach (Agent a in GameManager.instance.agents)
        {
            if (a == this) continue;

            if (Vector3.Distance(transform.position, a.transform.position) < this.neighborhood)
            {
                cohesion = cohesion + a.transform.position;
                // Offsets are summed and then negated after averaging. One neighbour at +2 on x
                // gives an average of (2,0,0), which becomes (-1,0,0) after negating and
                // normalizing.
                seperation = seperation +(a.transform.position - transform.position);

                n++;
            }
        }
        toTarget = GameManager.instance.targetPos - transform.position;
        toTarget.Normalize();

        cohesion = cohesion/n;
        cohesion = cohesion - transform.position;
        cohesion.Normalize();

        seperation = seperation/n;
        seperation = seperation*(-1);
        seperation.Normalize();

        this.transform.LookAt(GameManager.instance.targetPos);
        Vector3 lookDirection = GameManager.instance.targetPos - this.transform.position;
        lookDirection.Normalize();
        transform.up = lookDirection;

        // The Vector3 sum is assigned to a Vector2, so z is dropped before the impulse is applied.
        Vector2 total = (toTarget + cohesion + seperation*this.seperationDistance) * Time.deltaTime *this.speed;
       // The agent stops near the target or when the distance shrank since the previous step, and
       // it is only pushed otherwise.
       if (Vector3.Distance(transform.position, GameManager.instance.targetPos) < startMovingDistance || oldDistance > Vector3.Distance(GameManager.instance.targetPos, transform.position))
    {
        rigidbody.velocity = Vector3.zero;
    }
       else
        {
            rigidbody.AddForce(total, ForceMode2D.Impulse);
        }

        // Kept for the comparison on the next FixedUpdate.
        oldDistance = Vector3.Distance(GameManager.instance.targetPos, transform.position);
        
	}
    public void SpawnBlood()
    {
        // The integer Random.Range excludes its upper bound, so the index runs from 0 to
        // bloods.Length - 1.
        int rand = Random.Range(0,bloods.Length);
        Instantiate(bloods[rand], transform.position,Quaternion.identity);
    }
}
