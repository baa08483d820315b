/*
 * Slides one totem segment down by TotemManager.Distance over five frames. When the segment ends
 * below y = -10, it is handed back to TotemManager for recycling. _isMoving keeps a segment from
 * starting a second slide. CoroutineCounter is raised at the start and lowered at the end, so the
 * manager can tell when every segment has finished.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Climber.Scripts
{
    public class TotemBehaviour : MonoBehaviour
    {
        public Transform BelowTotem;

        private bool _isMoving;

        // Use this for initialization
        private void Start()
        {

        }

        // Update is called once per frame
        private void Update()
        {
            if (TotemManager.Instance.State == GameState.GameOver) return;
        }

        public void StartMoveDown()
        {
            if (_isMoving) return;
            StartCoroutine(MoveDown(transform.position));
        }

        private IEnumerator MoveDown(Vector3 startPos)
        {
            _isMoving = true;
            TotemManager.Instance.CoroutineCounter++;

            // The timer runs from 1 to 5, giving t values of 0.2 up to 1.0. The first frame
            // already moves 20% of the way, and the fifth lands exactly Distance lower.
            int timer = 1;
            while (timer < 6)
            {
                transform.position = Vector3.Lerp(startPos, startPos - new Vector3(0, TotemManager.Instance.Distance, 0), timer * 0.2f);
                yield return null;
                timer++;
            }
            // Recycling moves the segment to the top of the stack before the counter is released.
            if (transform.position.y < -10)
            {
                TotemManager.Instance.Recycle(this);
                yield return null;
            }
            _isMoving = false;
            TotemManager.Instance.CoroutineCounter--;
        }
    }
}
