/*
 * Fades a full-screen loading texture in, loads the named scene, waits half a second, raises
 * EventSceneChanged, fades back out and then destroys itself. Its object survives the level load
 * so the coroutine can finish across it.
 */
using System.Collections;
using UnityEngine;

public class SceneLoader : MonoBehaviour
{
    private static readonly Color32 _visibleColor = new Color32(128, 128, 128, 128);

    private Texture2D _loadingScreen;
    private float _fadeDuration;
    private string _targetSceneName;

    internal static event System.Action EventSceneChanged;

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        // A zero scale lets pixelInset alone set the texture's pixel size and place; z sets its
        // draw order among GUI textures.
        transform.position = new Vector3(0, 0, 42);
        transform.localScale = Vector3.zero;
    }
    
    public void LoadScene(string sceneName, Texture2D loadingScreen, float fadeDuration)
    {
        _targetSceneName = sceneName;
        _loadingScreen = loadingScreen;
        _fadeDuration = fadeDuration;
        StartCoroutine(AsyncLoadScene());
    }

    private IEnumerator AsyncLoadScene()
    {
        var gt = gameObject.AddComponent<GUITexture>();
        gt.color = Color.clear;
        gt.texture = _loadingScreen;
        gt.pixelInset = new Rect(0, 0, Screen.width, Screen.height);

        //start loading screen
        var t = 0f;
        // Lerps from clear by elapsed fraction, e.g. halfway through a one-second fade it is at
        // 0.5; a duration of zero skips the fade.
        while (t < _fadeDuration)
        {
            gt.color = Color.Lerp(Color.clear, _visibleColor, t / _fadeDuration);
            t += Time.deltaTime;
            yield return 0;
        }

        //disable ground plane manager
        foreach (var gpm in FindObjectsOfType(typeof (GroundPlaneManager)))
        {
            ((GroundPlaneManager)gpm).enabled = false;
        }

        //load level
        Application.LoadLevel(_targetSceneName);

        //wait half a second
        yield return new WaitForSeconds(0.5f);

        //notify scene change
        if (EventSceneChanged != null)
            EventSceneChanged();

        //hide loading screen
        t = 0f;
        while (t < _fadeDuration)
        {
            gt.color = Color.Lerp(_visibleColor, Color.clear, t / _fadeDuration);
            t += Time.deltaTime;
            yield return 0;
        }

        // The object was kept across loads, so it must be removed explicitly once the fade-out
        // ends.
        Destroy(gameObject);
    }
}
