using UnityEngine;

/// <summary>
/// Generate a bunch of stars, or any arbitrary game object in fact.
/// </summary>
public class StarfieldGenerator : MonoBehaviour {

    public int numStars;
    public GameObject[] starPrefabs;
    public Rect bounds;
    public float minDepth;
    public float maxDepth;

    // Use this for initialization
    void Start() {
        for (int i = 0; i < numStars; i++)
        {
            float x = Random.Range(bounds.xMin, bounds.xMax);
            float y = Random.Range(bounds.yMin, bounds.yMax);
            float z = Random.Range(minDepth, maxDepth);

            int idx = Random.Range(0, starPrefabs.Length);

            GameObject obj = (GameObject)Instantiate(starPrefabs[idx], new Vector3(x, y, z), Quaternion.identity);
            obj.transform.parent = this.transform;
        }
    }

    // Update is called once per frame
    void Update() {

    }
}
