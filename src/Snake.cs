/*
 * Controls a snake that moves forward constantly and steers with the horizontal axis, trailing
 * body segments that follow a recorded history of head positions. Touching an apple grows it and
 * reveals the next apple, while spikes, barriers and pickups change health, speed or length.
 * Reaching totalPoints segments wins, slows time and loads the next scene after a delay, saving
 * progress in PlayerPrefs. Running out of health or hitting a barrier loses. Win and Lose share
 * the won and lost flags, so only the first outcome takes effect.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Snake : MonoBehaviour {
    [Header("Movement Settings")]
    public float MoveSpeed = 5f;
    public float SteerSpeed = 180f;
    public float BodySpeed = 5f;
    /// <summary>
    /// Number of recorded head positions between segments; one position is recorded per frame, so
    /// spacing varies with frame rate.
    /// </summary>
    public int Gap = 10;
    public int _health;
    
    [Header("Gameplay Settings")]
    public int totalPoints;
    /// <summary>
    /// Apple counts at which SpawnApple activates the matching pickup objects.
    /// </summary>
    public int healthSpawnIndex;
    public int speedSpawnIndex;
    public int speedSpawnIndex2;
    public int slowSpawnIndex;
    public int slowSpawnIndex2;
    
    [Header("Game Objects")]
    public GameObject BodyPrefab;
    public GameObject apple;
    public GameObject apples;
    public GameObject heart;
    public GameObject WinPanel;
    public GameObject losePanel;
    public TextMeshProUGUI healthText;
    public TextMeshProUGUI targetText;
    public GameObject speed;
    public GameObject slow;
    public GameObject speed2;
    public GameObject slow2;
    
    private bool won, lost;
    private List<GameObject> BodyParts = new List<GameObject>();
    private List<Vector3> PositionsHistory = new List<Vector3>();
    /// <summary>
    /// Apples spawned so far, used as the child index into apples.
    /// </summary>
    private int index;

    private void Start() {
        // Restores normal speed, since timeScale is global and Win and Lose leave it at 0.25 when
        // a scene is reloaded.
        Time.timeScale = 1f;
        // Refreshes the HUD five times per second rather than every frame.
        InvokeRepeating("UpdateText", 0f, 0.2f);
    }

    private void UpdateText() {
        healthText.text = _health.ToString();
        targetText.text = $"{BodyParts.Count}/{totalPoints}";
    }

    private void Update() {
        // Once lost, the snake freezes; a win does not stop movement.
        if (lost) {
            return;
        }
        MoveSnake();
        SteerSnake();
        MoveBodyParts();
    }

    private void MoveSnake() {
        transform.position += transform.forward * MoveSpeed * Time.deltaTime;
    }

    private void SteerSnake() {
        float steering = Input.GetAxis("Horizontal");
        transform.Rotate(Vector3.up * steering * SteerSpeed * Time.deltaTime);
    }

    private void MoveBodyParts() {
        // The newest position goes to index 0, so entry k is the head's position k frames ago.
        PositionsHistory.Insert(0, transform.position);
        int index = 0;
        foreach (var body in BodyParts) {
            // Segment n aims at entry n*Gap, clamped while the history is short; with Gap 10, the
            // third segment chases the position from 20 frames ago.
            Vector3 point = PositionsHistory[Mathf.Clamp(index * Gap, 0, PositionsHistory.Count - 1)];
            Vector3 moveDirection = point - body.transform.position;
            // Covers a fraction of the remaining distance each frame, so segments ease toward
            // their point instead of snapping to it.
            body.transform.position += moveDirection * BodySpeed * Time.deltaTime;
            body.transform.LookAt(point);
            index++;
        }
    }

    void OnTriggerEnter(Collider other) {
        if (other.gameObject.CompareTag("apple")) {
            AudioSystem.Instance.PlayYAYYSound();
            // Growth runs as a coroutine; GrowSnake checks for the win again as each segment is added.
            StartCoroutine(GrowSnake(other.transform.position, 1)); // Start coroutine to grow the snake

            other.gameObject.SetActive(false);

            // Check if player has reached the total points
            if (BodyParts.Count >= totalPoints) {
                Win();
            }

            // Spawn the next apple
            SpawnApple();
        }
    }

    void OnCollisionEnter(Collision collision) {
        
        if (collision.gameObject.CompareTag("spike")) {
            AudioSystem.Instance.PlayBOOSound();
            CollideWithSpike();
            // A spike is destroyed after one hit, while a spike2 stays and can hit again.
            Destroy(collision.gameObject);
        }

        if (collision.gameObject.CompareTag("spike2")) {
            AudioSystem.Instance.PlayBOOSound();
            CollideWithSpike();
        }

        if (collision.gameObject.CompareTag("barrier")) {
            AudioSystem.Instance.PlayBOOSound();
            Lose();
        }

        if (collision.gameObject.CompareTag("heart")) {
            AudioSystem.Instance.PlayYAYYSound();
            _health++;
            collision.gameObject.SetActive(false);
        }

        if (collision.gameObject.CompareTag("speed")) {
            AudioSystem.Instance.PlayYAYYSound();
            // There is no timer on this speed; only a slow pickup sets it back to 5.
            MoveSpeed = 10f;
            collision.gameObject.SetActive(false);
        }

        if (collision.gameObject.CompareTag("slow")) {
            AudioSystem.Instance.PlayYAYYSound();
            MoveSpeed = 5f;
            // A slow pickup also adds three segments, so it can end the level too.
            StartCoroutine(GrowSnake(collision.transform.position, 3)); // Start coroutine to grow the snake

            collision.gameObject.SetActive(false);

            if (BodyParts.Count >= totalPoints) {
                Win();
            }
        }
    }

    public void Win() {
        // Guards against a second win starting another scene load, or a win after a loss; Lose checks
        // won so a won round cannot be lost.
        if (won || lost) {
            return;
        }

        Debug.Log("WIN!!");
        won = true;
        WinPanel.SetActive(true);
        // Invoke runs on scaled time, so the 1-second delay lasts about 4 real seconds at 0.25.
        Time.timeScale = 0.25f;
        Invoke("LoadNextScene", 1f);
    }

    void LoadNextScene() {
        // Winning in build index 3 returns to scene 0 without saving progress.
        if (SceneManager.GetActiveScene().buildIndex + 1 == 4) {
            SceneManager.LoadScene(0);
            return;
        }

        // Only a win at or past the furthest reached index unlocks another level. For example,
        // with ReachedIndex 2, winning scene 2 stores 3 and raises unlockedLevel by one, while
        // replaying scene 1 changes nothing.
        if (SceneManager.GetActiveScene().buildIndex >= PlayerPrefs.GetInt("ReachedIndex")) {
            PlayerPrefs.SetInt("ReachedIndex", SceneManager.GetActiveScene().buildIndex + 1);
            PlayerPrefs.SetInt("unlockedLevel", PlayerPrefs.GetInt("unlockedLevel", 1) + 1);
            PlayerPrefs.Save();
        }
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
    }

    void CollideWithSpike() {
        // With health above 1, a hit costs one point and keeps half the segments, rounded down but
        // at least one: 7 becomes 3, and 1 stays 1.
        if (_health > 1) {
            _health--;

            int newLength = Mathf.Max(1, BodyParts.Count / 2);
            UpdateLength(newLength);
        } else {
            // At health 1 or less, the hit ends the round.
            _health--;
            Lose();
        }
    }

    void Lose() {
        if (won) {
            return;
        }

        Debug.Log("Game Over");
        lost = true;
        losePanel.SetActive(true);
        Time.timeScale = 0.25f;
    }

    public void RestartLevel() {
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    public void ToMainMenu() {
        SceneManager.LoadScene(0);
    }

    void UpdateLength(int newLength) {
        // Removes segments from the tail and never adds any, so it does nothing at or below
        // newLength.
        while (BodyParts.Count > newLength) {
            var lastBodyPart = BodyParts[BodyParts.Count - 1];
            BodyParts.Remove(lastBodyPart);
            Destroy(lastBodyPart);
        }
    }

    void SpawnApple() {
        index++;
        // The first call activates child 1 of apples.
        apples.transform.GetChild(index).gameObject.SetActive(true);
        if (index == healthSpawnIndex) {
            heart.SetActive(true);
        }

        if (index == speedSpawnIndex) {
            speed.SetActive(true);
        }
        
        if (index == slowSpawnIndex) {
            slow.SetActive(true);
        }
        if (index == speedSpawnIndex2) {
            speed2.SetActive(true);
        }
        
        if (index == slowSpawnIndex2) {
            slow2.SetActive(true);
        }
        
    }
    IEnumerator GrowSnake(Vector3 applePos, int segmentsToAdd) {
        for (int i = 0; i < segmentsToAdd; i++) {
            // Segments appear at the pickup's position and then drift into place in the trail.
            GameObject body = Instantiate(BodyPrefab, applePos, Quaternion.identity);
            BodyParts.Add(body);
            if (BodyParts.Count >= totalPoints) {
                Win();
            }

            // Each segment waits one scaled second before its BoxCollider is enabled, and the next
            // segment comes only after that, so three segments take three seconds.
            yield return new WaitForSeconds(1f);
            // Enable the collider component after the delay
            if (body.TryGetComponent(out BoxCollider colliderComponent)) {
                colliderComponent.enabled = true;
            }
        }
    }
}
