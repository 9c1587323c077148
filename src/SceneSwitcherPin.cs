using UnityEngine;

/// <summary>
/// Point d'intérêt qui charge une autre scène, derrière un écran de chargement
/// </summary>
[RequireComponent(typeof(PointAndClickPin))]
public class SceneSwitcherPin : MonoBehaviour
{
    public string TargetSceneName = "T2";
    public Texture2D LoadingScreen;
    public float FadeDuration = 1f;

    void Start()
    {
        GetComponent<PointAndClickPin>().EventClicked += Switch;
    }

    public void Switch()
    {
        new GameObject("SceneLoader").AddComponent<SceneLoader>().LoadScene(TargetSceneName, LoadingScreen, FadeDuration);
    }
}
