/*
 * Runs the climber game. It creates the pool of totem segments stacked Distance apart, decorates
 * them with random sprites and side blocks, and moves all of them down one step per climb.
 * Segments that drop off the bottom are recycled to the top with a new look. TotemList stays
 * ordered from bottom to top, and CoroutineCounter blocks a new move while any segment is still
 * sliding. A countdown bar drains over time and is refilled by climbing. The class also covers
 * game over, score, pause, restart and scene loading.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Climber.Scripts
{
    public class TotemManager : MonoBehaviour
    {
        public int PoolItemCount = 10;
        public Transform TotemPrefab, BlockPrefab;
        public float TotemSpeed = 1;
        public int NextLevel;

        public List<Sprite> TotemSpriteList = new List<Sprite>();
        public List<Sprite> BlockSpriteList = new List<Sprite>();
        public List<Transform> TotemList = new List<Transform>();

        public Transform Recycler;
        /// <summary>
        /// Counts the TotemBehaviour slides now running. MoveDown starts no new move while it is
        /// not zero.
        /// </summary>
        public int CoroutineCounter;
        public float TimeLimit;
        public float SpeedModifier;
        /// <summary>
        /// Scaled in Awake by the prefab's y scale. An inspector value of 2 with a y scale of 1.5
        /// becomes 3.
        /// </summary>
        public float Distance;
        public int Score;

        public Transform BottomTotem;

        public GameState State;
        public Text ScoreText;
        public Image TimerImage;

        public GameObject GameOverPanel, InGamePanel, TutorialPanel, PausePanel, PauseButton;

        public Transform Background;

        private GameObject _totemContainer;
        private float _timer;
        /// <summary>
        /// Makes a left-side block more likely. It grows by 25 for each block placed on the right
        /// and resets when one goes left.
        /// </summary>
        private int _leftChanceBonus;
        /// <summary>
        /// Makes a block more likely after misses. It grows by 10 for each segment that could have
        /// had a block and got none, and resets when a block is placed.
        /// </summary>
        private int _blockChanceBonus;

        private Texture2D _redTexture2D;

        private static TotemManager _instance = null;


        private AudioSource _audioSource;
        public AudioClip GameOverClip;

        /// <summary>
        /// Finds the scene's TotemManager on first access. With more than one, it logs an error and
        /// returns the one found. With none, it creates a new GameObject carrying the component.
        /// </summary>
        public static TotemManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = (TotemManager)FindObjectOfType(typeof(TotemManager));
                    if (FindObjectsOfType(typeof(TotemManager)).Length > 1)
                    {
                        Debug.LogError("[Singleton] Something went really wrong " +
                            " - there should never be more than 1 singleton!" +
                            " Reopening the scene might fix it.");
                        return _instance;
                    }

                    if (_instance == null)
                    {
                        GameObject singleton = new GameObject();
                        _instance = singleton.AddComponent<TotemManager>();
                        singleton.name = "(singleton) " + typeof(TotemManager).ToString();

                        Debug.Log("[Singleton] An instance of " + typeof(TotemManager) +
                            " is needed in the scene, so '" + singleton +
                            "' was created with DontDestroyOnLoad.");
                    }
                    else
                    {

                        Debug.Log("[Singleton] Using instance already created: " +
                            _instance.gameObject.name);
                    }
                }

                return _instance;
            }
        }


        private void Awake()
        {
            GameOverPanel.SetActive(false);
            InGamePanel.SetActive(true);
            _audioSource = GetComponent<AudioSource>();
            // Scaled before the pool loop because the loop uses Distance to place the segments.
            Distance = Distance*TotemPrefab.localScale.y;
            _redTexture2D = new Texture2D(2, 2);
            var colors = new[] { Color.red, Color.red, Color.red, Color.red };
            _redTexture2D.SetPixels(colors);
            _redTexture2D.Apply();
            _totemContainer = new GameObject("TotemContainer");

            // Segment i sits i·Distance above Recycler and links BelowTotem to the segment before
            // it. The first two keep the prefab's sprite and get no block.
            for (int i = 0; i < PoolItemCount; i++)
            {
                var totem = (Transform)Instantiate(TotemPrefab, Recycler.position + new Vector3(0, i * Distance, 0), Quaternion.identity);
                totem.parent = _totemContainer.transform;
                if (i > 0)
                {
                    totem.GetComponent<TotemBehaviour>().BelowTotem = TotemList[i - 1];
                }
                TotemList.Add(totem);
                if (i < 2)
                    continue;
                int randomSelection = UnityEngine.Random.Range(0, TotemSpriteList.Count);
                // Sprite index 1 is drawn at sorting order 4 and all others at 3.
                if (randomSelection == 1)
                {
                    totem.GetComponent<SpriteRenderer>().sortingOrder = 4;
                }
                else
                {
                    totem.GetComponent<SpriteRenderer>().sortingOrder = 3;
                }
                totem.GetComponent<SpriteRenderer>().sprite = TotemSpriteList[randomSelection];
                // Only sprite indices 0 to 2 can carry a block. BlockSpriteList uses the same
                // index, so it needs an entry for each of these indices that TotemSpriteList can
                // produce.
                if (randomSelection < 3)
                {
                    // Range(0,100) yields 0 to 99, so the base chance is 60%. After two misses it
                    // is 80%.
                    if (UnityEngine.Random.Range(0, 100) < 60+_blockChanceBonus)
                    {
                        _blockChanceBonus = 0;
                        var block = (Transform) Instantiate(BlockPrefab, totem.transform.position - new Vector3(0, 0, 0.1f),
                            Quaternion.identity);
                        block.GetComponent<SpriteRenderer>().sprite = BlockSpriteList[randomSelection];
                        block.parent = totem.transform;
                        // The left chance starts at 25% and rises by 25 for each right-side block,
                        // so after three right-side blocks in a row the next one always goes left.
                        // Right-side blocks are turned 180° to mirror.
                        if (UnityEngine.Random.Range(0, 100) < 25 + _leftChanceBonus)
                        {
                            block.localPosition = new Vector3(-1.955f, 0.4f, 0);
                            _leftChanceBonus = 0;
                        }
                        else
                        {
                            block.localPosition = new Vector3(1.955f, 0.4f, 0);
                            block.localRotation = Quaternion.Euler(new Vector3(0, 180, 0));
                            _leftChanceBonus += 25;
                        }
                    }
                    else
                    {
                        _blockChanceBonus += 10;
                    }
                    
                }

            }
            BottomTotem = TotemList[0];
            _timer = TimeLimit;
        }

        public void StartGameButton()
        {
            TutorialPanel.GetComponent<Animator>().Play("MenuItem_SlideOut");
            TutorialPanel.GetComponent<Animator>().speed = 2;
            State = GameState.Playing;
        }

        /// <summary>
        /// Each climb adds SpeedModifier·deltaTime·11 to the timer, capped at 2. With a
        /// SpeedModifier of 1 and a deltaTime of 0.02, that adds 0.22. The time is added even when
        /// the move itself is skipped.
        /// </summary>
        public void MoveDown()
        {
            _timer = Mathf.Min(_timer + ((SpeedModifier * Time.deltaTime) * 11), 2);
            if (CoroutineCounter != 0) return;
            for (int i = 0; i < TotemList.Count; i++)
            {
                TotemList[i].GetComponent<TotemBehaviour>().StartMoveDown();
            }
            StartCoroutine(MoveBackgroundDown(Background.position));
        }

        /// <summary>
        /// Moves the given totem to the top, removes its block and, with 30% odds (a roll of 70 or
        /// more), adds a block at ±Distance/2. The sprite and BelowTotem stay unchanged.
        /// </summary>
        public void Recycle2(TotemBehaviour totem)
        {
            TotemList.RemoveAt(0);
            totem.transform.position = TotemList[(TotemList.Count - 1)].position + new Vector3(0, Distance, 0);
            if(totem.transform.childCount > 0)
                Destroy(totem.transform.GetChild(0).gameObject);
            if (UnityEngine.Random.Range(0, 100) >= 70)
            {
                var block = (Transform)Instantiate(BlockPrefab, totem.transform.position,
                            Quaternion.identity);
                block.parent = totem.transform;
                if (UnityEngine.Random.Range(0, 100) < 50)
                {
                    block.localPosition = new Vector3(- (Distance*0.5f), 0.4f, 0);
                }
                else
                {
                    block.localPosition = new Vector3((Distance*0.5f), 0.4f, 0);
                    block.localRotation = Quaternion.Euler(new Vector3(0, 180, 0));
                }
            }
            TotemList.Insert(TotemList.Count, totem.transform);
        }

        /// <summary>
        /// Called by a segment that has fallen below y = -10. It removes index 0, so it relies on
        /// that segment being the first entry of TotemList.
        /// </summary>
        public void Recycle(TotemBehaviour totem)
        {
            TotemList.RemoveAt(0);
            // The current top becomes the new BelowTotem, and the segment is placed one Distance
            // above it.
            totem.BelowTotem = TotemList[(TotemList.Count - 1)];
            totem.transform.position = totem.BelowTotem.position + new Vector3(0, Distance, 0);

            int randomSelection = UnityEngine.Random.Range(0, TotemSpriteList.Count);
            if (randomSelection == 1)
            {
                totem.GetComponent<SpriteRenderer>().sortingOrder = 4;
            }
            else
            {
                totem.GetComponent<SpriteRenderer>().sortingOrder = 3;
            }
            totem.GetComponent<SpriteRenderer>().sprite = TotemSpriteList[randomSelection];
            BottomTotem = TotemList[0];

            // The old block goes whatever the new sprite, since only sprites 0-2 can carry one.
            if(totem.transform.childCount > 0)
                Destroy(totem.transform.GetChild(0).gameObject);
            if (randomSelection < 3)
            {
                // The base block chance here is 30%, against 60% when the pool is built. The same
                // miss bonus and left-side bonus apply.
                if (UnityEngine.Random.Range(0, 100) < 30 + _blockChanceBonus)
                {
                    _blockChanceBonus = 0;
                    var block = (Transform) Instantiate(BlockPrefab, totem.transform.position - new Vector3(0f, 0, 0.1f),
                        Quaternion.identity);
                    block.GetComponent<SpriteRenderer>().sprite = BlockSpriteList[randomSelection];
                    block.parent = totem.transform;
                    if (UnityEngine.Random.Range(0, 100) < 25 + _leftChanceBonus)
                    {
                        block.localPosition = new Vector3(-1.955f, 0.4f, 0);
                        _leftChanceBonus = 0;
                    }
                    else
                    {
                        block.localPosition = new Vector3(1.955f, 0.4f, 0);
                        block.localRotation = Quaternion.Euler(new Vector3(0, 180, 0));
                        _leftChanceBonus += 25;
                    }
                }
                else
                {
                    _blockChanceBonus += 10;
                }
                
            }

            // Inserting at Count appends, which keeps the list ordered from bottom to top.
            TotemList.Insert(TotemList.Count, totem.transform);
        }

        private void Update()
        {
            if (State != GameState.Playing) return;
            // The bar is 30 px per unit of _timer, with x at -30 + 15·_timer. With a centred
            // pivot, its left edge stays at -30. A _timer of 2 gives a width of 60 at x = 0.
            TimerImage.rectTransform.sizeDelta = new Vector2(30f * _timer, TimerImage.rectTransform.sizeDelta.y);
            TimerImage.rectTransform.localPosition = new Vector3(-30f + 15f * _timer, TimerImage.rectTransform.localPosition.y ,0 );
            // GameOver sets State to GameOver, so the next Update returns early and the timer
            // stops draining.
            if (_timer < 0)
            {
                GameOver();
            }
            // The drain is 0.6·SpeedModifier per second. With a SpeedModifier of 1, a full timer
            // of 2 empties in about 3.3 s.
            _timer -= (SpeedModifier * Time.deltaTime) * 0.6f;
        }

        /// <summary>
        /// Uses the same five-frame lerp as the segments, but stops once the background is below y
        /// = -80.
        /// </summary>
        private IEnumerator MoveBackgroundDown(Vector3 startPos)
        {
            int timer = 1;
            while (timer < 6)
            {
                if (Background.position.y < -80) break;
                Background.position = Vector3.Lerp(startPos, startPos - new Vector3(0, Distance, 0), timer * 0.2f);
                yield return null;
                timer++;
            }
            yield return null;
        }

        public void GameOver()
        {
            _audioSource.clip = GameOverClip;
            _audioSource.Play();
            GameOverPanel.transform.FindChild("Score").GetComponent<Text>().text = Score.ToString();
            GameOverPanel.SetActive(true);
            GameOverPanel.GetComponent<Animator>().Play("MenuItem_SlideIn");
            InGamePanel.GetComponent<Animator>().Play("MenuItem_SlideOut");
            // Adds this game's score to a running total kept in PlayerPrefs under "Score".
            PlayerPrefs.SetInt("Score", PlayerPrefs.GetInt("Score") + Score);
            State = GameState.GameOver;
            Debug.Log("GameOver");
        }

        public void IncreaseScore(int amount)
        {
            Score += amount;
            ScoreText.text = Score.ToString();
            // Score/30 is integer division, so 29 gives 1 and 30 gives 2. The cap of 5 is reached
            // at a score of 120.
            SpeedModifier = Mathf.Min(1 + Score/30,5);
        }

        public void Restart()
        {
            TotemSpeed = 1;
            CoroutineCounter = 0;
            SpeedModifier = 0;
            Score = 0;
            _timer = 0f;
            _leftChanceBonus = 0;
            _blockChanceBonus = 0;
            // timeScale is set back to 1 because Pause may have left it at 0.
            Application.LoadLevel(Application.loadedLevel);
            Time.timeScale = 1;
        }

        public void Pause()
        {
            PausePanel.GetComponent<Animator>().Play("MenuItem_SlideIn");
            PauseButton.GetComponent<Button>().interactable = false;
            State = GameState.Paused;
            // Segment slides count frames rather than time, so a slide already running still
            // finishes while the game is paused.
            Time.timeScale = 0;
        }

        public void UnPause()
        {
            PausePanel.GetComponent<Animator>().Play("MenuItem_SlideOut");
            State = GameState.Playing;
            Time.timeScale = 1;
            PauseButton.GetComponent<Button>().interactable = true;
        }

        public void PlayNext()
        {
            Application.LoadLevel(NextLevel);
        }

        private void OnGUI()
        {
        }
    }
}
