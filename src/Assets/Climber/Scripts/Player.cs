/*
 * Handles the climber's input while TotemManager.Instance.State is Playing. Each left-button press
 * on the left or right half of the screen is one climb step on that side. A press on the other
 * side first mirrors the player across x = 0, turns the sprite, and turns the collider off
 * briefly. Every step plays the climb animation and sound, adds one point, and asks TotemManager
 * to move the totem down. Any trigger the player enters ends the game.
 */
using System.Collections;
using UnityEngine;

namespace Assets.Climber.Scripts
{
    public class Player : MonoBehaviour
    {
        private AudioSource _audioSource;
        public AudioClip Climb;
        /// <summary>
        /// False means the left side. It starts false, so the player is expected to begin on the
        /// left.
        /// </summary>
        private bool _isOnRight;
        private Collider2D _collider;
        private Animator _anim;

        // Use this for initialization
        private void Start()
        {
            _anim = GetComponent<Animator>();
            _collider = GetComponent<Collider2D>();
            _audioSource = GetComponent<AudioSource>();
        }

        // Update is called once per frame
        private void Update()
        {
            if (TotemManager.Instance.State != GameState.Playing) return;
            if (Input.GetMouseButtonDown(0))
            {
                // A press exactly on the midline matches neither branch and does nothing.
                if (Input.mousePosition.x < Screen.width / 2f)
                {
                    if (_isOnRight)
                    {
                        // Subtracting twice x mirrors the position around zero. For example, x =
                        // 1.5 becomes -1.5.
                        transform.position -= new Vector3(2 * transform.position.x, 0, 0);
                        transform.localRotation  = Quaternion.Euler(new Vector3(0, 0, 0));
                        _isOnRight = !_isOnRight;
                        StartCoroutine(Invulnereble());
                    }
                    _anim.Play("Climb");
                    _audioSource.clip = Climb;
                    _audioSource.Play();
                    TotemManager.Instance.IncreaseScore(1);
                    TotemManager.Instance.MoveDown();
                }
                else if (Input.mousePosition.x > Screen.width/2f)
                {
                    if (!_isOnRight)
                    {
                        transform.position -= new Vector3(2 * transform.position.x, 0, 0);
                        // A 180° turn on y flips the sprite to face the right side.
                        transform.localRotation = Quaternion.Euler(new Vector3(0, 180, 0));
                        _isOnRight = !_isOnRight;
                        StartCoroutine(Invulnereble());
                    }
                    _anim.Play("Climb");
                    _audioSource.clip = Climb;
                    _audioSource.Play();
                    TotemManager.Instance.IncreaseScore(1);
                    TotemManager.Instance.MoveDown();

                }
            }
        }

        /// <summary>
        /// Turns the collider off for at least 0.1 s of game time, counted per frame. While it is
        /// off, OnTriggerEnter2D cannot fire during the side switch.
        /// </summary>
        private IEnumerator Invulnereble()
        {
            float timer = 0;
            _collider.enabled = false;
            while (timer < 0.1f)
            {
                timer += Time.deltaTime;
                yield return null;
            }
            _collider.enabled = true;
        }

        /// <summary>
        /// Every trigger contact ends the game, whatever the other collider is.
        /// </summary>
        private void OnTriggerEnter2D(Collider2D other)
        {
            TotemManager.Instance.GameOver();
        }
    }
}
