/*
 * Each frame, Update collects up to two tagged players that have a 2D rigidbody. It can then
 * centre the camera on their midpoint, size the orthographic view to the distance between them,
 * and wrap any player that leaves the level rectangle or the view to the opposite side. When the
 * centred midpoint leaves the level rectangle widened by half a view, TrackShips shifts the
 * players, their bullets, particles, stars and asteroids by the same jump. Shake is a coroutine
 * that writes offsets into shared fields, and ApplyShakeOffset adds them last. After a
 * camera-bounds wrap, Update holds the camera for frameDelay frames.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Pairs an object with moveFlag: 0 leaves it in place, and 1 or -1 is the factor MoveObjects
/// multiplies the wrap shift by.
/// </summary>
internal class ObjectMoveInfo
{
    public GameObject gameObject;
    public int moveFlag;

    public ObjectMoveInfo(GameObject go)
    {
        gameObject = go;
    }
}

public class CameraController : MonoBehaviour {

    public float maxZoom = 20f;
    public float minZoom = 5f;
    public float zoomToSizeFactor = 0.6f;
    public float smoothZoom;
    public Transform topLeft;
    public Transform bottomRight;
    /// <summary>
    /// Scales the level rectangle in CheckLevelBounds (0.1 gives 90% of each corner coordinate) and
    /// sets the edge and jump distances in CheckCameraBoundsForPlayer.
    /// </summary>
    public float transferMargin = 0.1f;
    public bool trackPlayers = true;
    public bool checkCameraBounds = true;
    public bool checkLevelBounds = true;
    public bool cameraWrap = true;
    public float shakeMagnitude = 0.25f;
    public bool snapCameraToBounds = false;
    public bool snapCameraRect = false;
    public bool moveProjectiles = false;
    public bool moveParticles = false;
    /// <summary>
    /// When above zero, the zoom size is at least the farther player's distance from the world
    /// origin times this factor.
    /// </summary>
    public float borderZoomFactor = 0f;

    GameObject[] players;
    GameObject[] projectiles;
    /// <summary>
    /// Starts empty so the flag passes in TrackShips still work when Start finds no star camera.
    /// </summary>
    ObjectMoveInfo[] stars = new ObjectMoveInfo[0];
    ObjectMoveInfo[] asteroids;
    Camera starCamera;

    /// <summary>
    /// Frames left to skip after a camera-bounds wrap; Update counts it down before it moves the
    /// camera.
    /// </summary>
    int frameCnt = 0;
    public int frameDelay = 3;

    /// <summary>
    /// Written by the Shake coroutine and read by ApplyShakeOffset; they are zero when no shake is
    /// running.
    /// </summary>
    float globalXOfs;
    float globalYOfs;
    /// <summary>
    /// The offset added last frame, kept so it can be taken back when the camera doesn't track.
    /// </summary>
    Vector3 shakeOffset;
    /// <summary>
    /// Reusable particle buffer; MoveParticleEffects enlarges it when a system holds more
    /// particles.
    /// </summary>
    ParticleSystem.Particle[] particles = new ParticleSystem.Particle[100];

    /// <summary>
    /// Real-time stamp of the last full Update; early returns leave it unchanged, so the next delta
    /// spans the skipped frames.
    /// </summary>
    float lastTime;

    /// <summary>
    /// Averages player positions, e.g. (2,0) and (6,4) give (4,2); a null slot adds nothing but
    /// still counts in the divisor, and Update returns before this point when no players exist.
    /// </summary>
    Vector3 GetMidpoint( )
    {
        Vector3 mid = Vector3.zero;

        foreach ( GameObject go in players )
        {
            if ( go != null )
                mid += go.transform.position;
        }
        mid = mid / players.Length;
 
        return mid;
    }

    void TrackShips()
    {
        Vector3 mid = GetMidpoint( );
        float midX = mid.x;
        float midY = mid.y;
        float topX = topLeft.position.x;
        float bottomX = bottomRight.position.x;
        float bottomY = bottomRight.position.y;
        float topY = topLeft.position.y;

        //calc screen bounds if
        if ( snapCameraRect )
        {
            
            // Shrinks the level rectangle by half the view on each side so the view edges stay
            // inside; e.g. size 5 at 16:9 gives halfWidth 8.89, so level x -20..20 lets the centre
            // range over -11.11..11.11.
            float orthoSize = camera.orthographicSize;
            float halfWidth = camera.orthographicSize * (float)Screen.width / Screen.height;
            topX += halfWidth;
            bottomX -= halfWidth;
            bottomY += orthoSize;
            topY -= orthoSize;
        }

        //restrict camera to level bounds
        if (snapCameraToBounds)
        {
            if (midX < topX)
            {
                midX = topX;
            }
            else if (midX > bottomX)
            {
                midX = bottomX;
            }

            if (midY < bottomY)
            {
                midY = bottomY;
            }
            else if (midY > topY)
            {
                midY = topY;
            }
        }

        //move everything along with camera wrap
        if (cameraWrap)
        {
            // Widens the rectangle by half a view; with snapCameraRect also set this cancels the
            // shrink above, and the wrap test uses the plain level rectangle.
            float orthoSize = camera.orthographicSize;
            float halfWidth = camera.orthographicSize * (float)Screen.width / Screen.height;
            topX -= halfWidth;
            bottomX += halfWidth;
            bottomY -= orthoSize;
            topY += orthoSize;

            bool didWrap = false;            
            // A midpoint past one widened edge lands half a view inside the other; e.g. level x
            // -20..20, halfWidth 8.89: midX -30 is below -28.89 and becomes 28.89 - 8.89 = 20.
            if (midX < topX) 
            { 
                midX = bottomX - halfWidth;
                didWrap = true;
            }
            else if (midX > bottomX) 
            { 
                midX = topX + halfWidth; 
                didWrap = true;
            }
            

            if (midY < bottomY)
            {
                midY = topY - orthoSize;                
                didWrap = true;
            }
            else if (midY > topY)
            {
                midY = bottomY + orthoSize;
                didWrap = true;
            }           
            
            if ( didWrap )
            {
                Vector3 newCamPos = new Vector3(midX, midY, transform.position.z);
                // The camera's jump; players and their bullets move by the same amount, and the
                // midpoint is then re-read from the moved players so the camera lands exactly on
                // them.
                Vector3 wrapAmount = newCamPos - transform.position;
                TransferAllPlayerStuff(wrapAmount);
                mid = GetMidpoint();
                midX = mid.x;
                midY = mid.y;

                // Stars keep their array and need their flags reset, while asteroids are
                // re-collected fresh. Objects seen before the camera moves get 1, and objects seen
                // after it moves get -1, which overwrites the earlier flag. So the old view's
                // contents follow the camera and the new view's contents move back by the same
                // shift.
                ClearMoveFlags(stars);
                asteroids = CreateMoveInfoFromTag("Asteroid");
                SetMoveFlags(starCamera, stars, 1);
                SetMoveFlags(camera, asteroids, 1);
                transform.position = new Vector3(midX, midY, transform.position.z);
                SetMoveFlags(starCamera, stars, -1);
                SetMoveFlags(camera, asteroids, -1);
                MoveObjects(stars, wrapAmount);
                MoveObjects(asteroids, wrapAmount);
                // Returns because the camera position is already set.
                return;
            }
        }
        transform.position = new Vector3(midX, midY, transform.position.z);        
    }

    void MoveParticleEffects(Vector3 dist)
    {
        if ( ! moveParticles ) { return; }

        // Scans every object in the scene, but only while moveParticles is on, and only child
        // objects are considered.
        GameObject[] allObjects = GameObject.FindObjectsOfType<GameObject>();
        foreach (GameObject o in allObjects)
        {
            if ( o.activeInHierarchy && o.transform.parent != null )
            {
                ParticleSystem ps =  o.GetComponentInChildren<ParticleSystem>();
                if ( ps != null )
                {
                    if (particles.Length < ps.particleCount) { particles = new ParticleSystem.Particle[ps.particleCount]; }
                    int pscount = ps.GetParticles(particles);
                    Debug.Log("Moving particle system for " + o.name + " particle count = " + pscount);
                    for (int i = 0; i < pscount; i++)
                    {
                        particles[i].position += dist;
                    }
                    // Writes back only the live particles read above, each shifted by dist.
                    ps.SetParticles(particles, pscount);
                }

            }        
        }
    }

    void TransferAllPlayerStuff(Vector3 dist)
    {
        foreach ( GameObject p in players)
        {
            if ( p != null )
            {
                p.transform.position += dist;
                MovePlayerProjectiles(p, dist);
            }
        }
        MoveParticleEffects(dist);
    }

    Rect GetActiveCameraRect(Camera forCamera)
    {
        // Viewport (0,0) maps to the lower-left corner and (1,1) to the upper-right, so the Rect
        // gets its minimum corner and a positive width and height at depth 15.
        Vector3 topLeft = forCamera.ViewportToWorldPoint(new Vector3(0, 0, 15));
        Vector3 bottomRight = forCamera.ViewportToWorldPoint(new Vector3(1, 1, 15));
        Debug.Log("TL = " + topLeft + " BR=" + bottomRight);
        Rect r = new Rect(topLeft.x, topLeft.y, bottomRight.x - topLeft.x, bottomRight.y - topLeft.y);
        Debug.Log("R=" + r);
        return r;
    }

    void SetMoveFlags(Camera forCamera, ObjectMoveInfo[] objAry, int flag)
    {
        // With no camera, flags stay as they were, which is zero for stars after ClearMoveFlags.
        if ( forCamera == null ) { return; }
        
        Rect activeRange = GetActiveCameraRect(forCamera);
        foreach ( ObjectMoveInfo omi in objAry)
        {
            // Rect.Contains with a Vector3 tests only x and y.
            if ( activeRange.Contains(omi.gameObject.transform.position) )
            {
                omi.moveFlag = flag;
            }
        }

    }

    void ClearMoveFlags(ObjectMoveInfo[] objAry)
    {
        foreach (ObjectMoveInfo omi in objAry)
        {
            omi.moveFlag = 0;
        }
    }

    ObjectMoveInfo[] CreateMoveInfoFromTag(string tag)
    {
        GameObject[] goAry = GameObject.FindGameObjectsWithTag(tag);
        ObjectMoveInfo[] omAry = new ObjectMoveInfo[goAry.Length];
        for (int i = 0; i < goAry.Length; i++)
        {
            omAry[i] = new ObjectMoveInfo(goAry[i]);
        }
        return omAry;
    }

    /// <summary>
    /// Moves each flagged object by flag times dist, so -1 moves it the opposite way.
    /// </summary>
    void MoveObjects(ObjectMoveInfo[] objAry, Vector3 dist)
    {
        foreach (ObjectMoveInfo obj in objAry)
        {
            if (obj.moveFlag != 0)
            {
                obj.gameObject.transform.position += obj.moveFlag * dist;
            }

        }
    }

    bool CheckCameraBoundsForPlayer(GameObject player, GameObject other)
    {
        bool didCollide = false;

        float halfHeight = camera.orthographicSize;
        float halfWidth = camera.orthographicSize * (float)Screen.width / Screen.height;

        float cameraMargin = 1f;
        // Puts the edge inside the view; e.g. transferMargin 0.1 gives 0.95 of each half-extent,
        // and 0 keeps the full extent.
        if (transferMargin != 0f)  { cameraMargin = 1f - ( transferMargin - 0.05f ); }

        float smallX = transform.position.x - (halfWidth * cameraMargin);
        float bigX = transform.position.x + (halfWidth * cameraMargin);
        float smallY = transform.position.y - (halfHeight * cameraMargin);
        float bigY = transform.position.y + (halfHeight * cameraMargin);

        Vector3 shipPos = player.transform.position;

        // Jump distance past the opposite edge; 0.1 gives 1.9 half-extents. Example: camera x 0,
        // halfWidth 10, so the edges are ±9.5, and a ship at x -10 goes to 9.5 + 19 = 28.5.
        float transferMarginFactor = 1 + ( 1f - transferMargin );

        float X = halfWidth * transferMarginFactor;
        float Y = halfHeight * transferMarginFactor;

        //player left boundary
        if (shipPos.x < smallX) 
        {
            player.transform.position = new Vector3(bigX + X, shipPos.y, shipPos.z);
            didCollide = true;
        }

        //player right boundary
        if (shipPos.x > bigX) 
        {
            player.transform.position = new Vector3(smallX - X, shipPos.y, shipPos.z); 
            didCollide = true;
        }

        //player bottom boundary
        if (shipPos.y < smallY)  
        {
            // Each branch builds from the pre-move shipPos, so a y wrap keeps the original x.
            player.transform.position = new Vector3(shipPos.x, bigY + Y, shipPos.z); 
            didCollide = true;
        }

        //player top boundary
        if (shipPos.y > bigY) 
        {
            player.transform.position = new Vector3(shipPos.x, smallY - Y, shipPos.z); 

            didCollide = true;
        }

        return didCollide;
    }

    void MovePlayerProjectiles(GameObject player, Vector3 distance)
    {
        if ( ! moveProjectiles ) { return; }

        // Cached for the frame; Update sets it back to null at its end so the next frame finds new
        // bullets.
        if ( projectiles == null )
        {
            projectiles = GameObject.FindGameObjectsWithTag("Bullet");
        }
        foreach (GameObject proj in projectiles)
        {
            if ( proj.rigidbody2D == null ) { continue; }

            DamageInteractor dmg = proj.GetComponent<DamageInteractor>();
            // Only bullets owned by this player and not parented to another object are shifted.
            if (dmg != null && dmg.owner == player && proj.transform.parent == null)
            {
                proj.transform.position += distance;
            }
        }
    }

    bool CheckCameraBounds()
    {
        // Runs only with two players and tests only the one farther from the world origin; true
        // makes Update start the frame delay.
        if ( players.Length <= 1 || players[1] == null )
        {
            return false;
        }

        GameObject p1 = players[0];
        GameObject p2 = players[1];
        float p1dist = p1.transform.position.magnitude;
        float p2dist = p2.transform.position.magnitude;

        GameObject outerObject = p1;
        GameObject innerObject = p2;
        if ( p2dist > p1dist )
        {
            outerObject = p2;
            innerObject = p1;
        }

        return CheckCameraBoundsForPlayer(outerObject, innerObject);
    }

    void CameraZoom(float deltaTime)
    {
        //do smoothed-out zoom on user

        GameObject ship1 = null;
        GameObject ship2 = null;
        if ( players.Length <= 0)
        {
            return;
        }
        if ( players.Length > 0 )
        {
            ship1 = players[0];
            // With one player both ships are the same object, so the distance term is 0 and the
            // size comes from the other terms or clamps to minZoom.
            ship2 = ship1;
        }

        if (players.Length > 1 && players[1] != null )
        {
            ship2 = players[1];
        }

        // E.g. ships 20 apart with factor 0.6 give a target size of 12.
        float baseDistance = Vector3.Distance(ship1.transform.position, ship2.transform.position) * zoomToSizeFactor;
        if ( borderZoomFactor > 0f )
        {
            float maxBorderDistance = Mathf.Max(ship1.transform.position.magnitude, ship2.transform.position.magnitude);
            maxBorderDistance = maxBorderDistance * borderZoomFactor;
            baseDistance = Mathf.Max(baseDistance, maxBorderDistance);
        }
        if (!trackPlayers)
        {
            // Without tracking, the camera stays put, so the view must reach each ship's distance
            // from the camera.
            float xDistance = Mathf.Max(
                Vector3.Distance(ship1.transform.position, transform.position),
                Vector3.Distance(ship2.transform.position, transform.position));
            baseDistance = Mathf.Max(baseDistance, xDistance);
        }

        if (smoothZoom != 0f)
        {
            // Closes the fraction deltaTime/smoothZoom of the gap each frame; e.g. size 5, target
            // 12, dt 0.1, smoothZoom 0.5 gives 5 + 7*0.2 = 6.4.
            camera.orthographicSize += (baseDistance - camera.orthographicSize) * deltaTime / smoothZoom;
        } else {
            camera.orthographicSize = baseDistance;
        }

        camera.orthographicSize = Mathf.Clamp(camera.orthographicSize, minZoom, maxZoom);
    }

    GameObject[] GetPlayers()
    {
        GameObject[] allPlayers = GameObject.FindGameObjectsWithTag("Player");
        if (allPlayers.Length <= 0 )
        {
            return new GameObject[0];
        }

        int countValidPlayers = 0;
        // The first pass counts tagged objects that have a rigidbody2D and caps the count at two.
        // The second pass fills the array in the order the search returned them, e.g. three valid
        // players keep the first two.
        for (int i = 0; i < allPlayers.Length; i++) { if (allPlayers[i].rigidbody2D != null) { countValidPlayers++; } }
        if (countValidPlayers > 2)
        {
            countValidPlayers = 2;
            Debug.LogWarning("Warning! > 2 valid players! Ignoring rest");
        }

        GameObject[] realPlayers = new GameObject[countValidPlayers];
        int rpCnt = 0;
        for ( int i = 0; i < allPlayers.Length; i++ ) { if (allPlayers[i].rigidbody2D != null && rpCnt < countValidPlayers) { realPlayers[rpCnt] = allPlayers[i]; rpCnt++; } }

        return realPlayers;
    }

    void CheckLevelBounds()
    {
        foreach (GameObject p1 in players)
        {
            if ( p1 == null ) { continue; }

            //calc level bounds
            float mf = 1f - transferMargin;
            // Scales the corner coordinates toward the world origin; e.g. topLeft.x -20 with
            // margin 0.1 gives l = -18.
            float l = topLeft.position.x * mf;
            float r = bottomRight.position.x * mf;
            float b = bottomRight.position.y * mf;
            float t = topLeft.position.y * mf;

            Vector3 pos = p1.transform.position;

            //bounce left
            if (pos.x < l)
            {
                p1.transform.position = new Vector3(r, pos.y, pos.z);
            }
            else if (pos.x > r)   //bounce right
            {
                p1.transform.position = new Vector3(l, pos.y, pos.z);
            }

            // Re-read after the x wrap so a corner crossing wraps both axes.
            pos = p1.transform.position;

            //bounce top
            if (pos.y < b)
            {
                p1.transform.position = new Vector3(pos.x, t, pos.z);
            }
            else if (pos.y > t) //bounce bottom
            {
                p1.transform.position = new Vector3(pos.x, b, pos.z);
            }
        }
    }

    public void StartShake(float duration)
    {
        if ( shakeMagnitude > 0f && duration > 0f )
        {
            StartCoroutine(Shake(duration, shakeMagnitude));
        }
    }

    IEnumerator Shake(float duration, float magnitude)
    {
        float elapsed = 0f;
        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;
            float percentComplete = elapsed / duration;
            // The damper is 1 for the first 75% of the duration and then falls linearly to 0; e.g.
            // 87.5% done gives 1 - 0.5 = 0.5.
            float damper = 1.0f - Mathf.Clamp(4.0f * percentComplete - 3.0f, 0.0f, 1.0f);

            // Random.value is in [0,1], so each axis gets a value in [-1,1] times magnitude and
            // damper.
            float x = UnityEngine.Random.value * 2.0f - 1.0f;
            float y = UnityEngine.Random.value * 2.0f - 1.0f;
            x *= magnitude * damper;
            y *= magnitude * damper;
            globalXOfs = x;
            globalYOfs = y;
            yield return null;
        }
        // Resets the offsets so ApplyShakeOffset stops adding them.
        globalXOfs = 0;
        globalYOfs = 0;
    }

    void ApplyShakeOffset()
    {
        if ( shakeMagnitude <= 0f ) { return; }
        //without tracking nothing resets the camera: take back the last offset
        if ( !trackPlayers ) { transform.position -= shakeOffset; }
        // When tracking, TrackShips sets a fresh position each frame, so the offset is added once
        // and does not build up.
        shakeOffset = new Vector3(globalXOfs, globalYOfs, 0);
        if ( globalXOfs != 0f || globalYOfs != 0f )
        {
            transform.position += shakeOffset;
        }
    }

   
	/// <summary>
	/// Collects stars under a child named "Star Camera" once; stars created later are not moved by
	/// wraps.
	/// </summary>
	void Start () {
        //accumulate star data
        Transform scam = transform.FindChild("Star Camera");
        if (scam != null)
        {
            starCamera = scam.camera;
            GameObject[] starList = GameObject.FindGameObjectsWithTag("Star");
            stars = new ObjectMoveInfo[starList.Length];
            int i = 0;
            foreach (GameObject go in starList)
            {
                stars[i++] = new ObjectMoveInfo(go);
            }
        }

        lastTime = Time.realtimeSinceStartup;
	}

	void Update () {
        float deltaTime = Time.realtimeSinceStartup - lastTime;
        players = GetPlayers();
        if (players.Length <= 0) 
        {
            return;
        }

        //don't move the camera until things are updated
        if (frameCnt > 0)
        {
            frameCnt--;
            return;
        }

        // Starts false, so the level check always runs when enabled, and only a camera-bounds wrap
        // sets the delay.
        bool shouldJumpTime = false;

        //if ships are offscreen, jump the camera
        if (trackPlayers) { TrackShips(); }

        CameraZoom(deltaTime);

        //check for jump-worthy boundary events
        if (checkLevelBounds) { if (!shouldJumpTime) { CheckLevelBounds(); } }

        //check ship and camera boundaries
        if (checkCameraBounds) { if (! shouldJumpTime) { shouldJumpTime |= CheckCameraBounds(); } }
        if (shouldJumpTime) { frameCnt = frameDelay; }

        ApplyShakeOffset();

        projectiles = null;

        lastTime = Time.realtimeSinceStartup;
	}

    void OnDrawGizmos()
    {
        if (topLeft == null || bottomRight == null) { return; }

        Vector3 p1 = topLeft.position;
        // Passes no z, so z is 0 for the two mixed corners.
        Vector3 p2 = new Vector3(bottomRight.position.x, topLeft.position.y);
        Vector3 p3 = bottomRight.position;
        Vector3 p4 = new Vector3(topLeft.position.x, bottomRight.position.y);

        Gizmos.DrawLine(p1, p2);
        Gizmos.DrawLine(p2, p3);
        Gizmos.DrawLine(p3, p4);
        Gizmos.DrawLine(p4, p1);        
    }

}
