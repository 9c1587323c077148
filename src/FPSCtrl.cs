using UnityEngine;

/// <summary>
/// Gestion des déplacements et rotations caméra sur mobiles
/// </summary>
[RequireComponent(typeof(Rigidbody))]
public class FPSCtrl : MonoBehaviour
{
	/// <summary>
	/// Menu de jeu affiché (caméra ne bouge plus)
	/// </summary>
	public static bool			IsShowingOptions;
	/// <summary>
	/// Blocage du FPS sur menu de config
	/// </summary>
	public static bool			MustDisableMouse;

	public Camera				Cam;
	public GameObject			CamObjY;
	[HideInInspector]
	public float				DecalHeight =			2.5f;	// Donne la hauteur de la cam
	[HideInInspector]
	public float				Speed =					1f;		// Vitesse de déplacements
	public float				SmoothHeightChange =	5f;		// Vitesse de changement de la hauteur
	public float				SmoothDisplacements =	5f;		// Vitesse de déplacements
	[HideInInspector]
	public Vector2				RatioRotation =			new Vector2(0.05f, 0.05f);	// Ratio rotation

	private	float				_currentHeight;			// Hauteur actuelle
	private float				_targetHeight;			// Hauteur désirée
	private float 				_currentSpeedH;
	private float 				_currentSpeedV;

	private void Start()
	{
		rigidbody.useGravity = false;

		// On ne veut pas que notre personnage tourne, on conserve sa rotation
		rigidbody.freezeRotation = true;
	
		// On défini une hauteur de base pour la cam
		_currentHeight = rigidbody.position.y;
	}
	
	/// <summary>
	/// Regarder droit devant après être entré ou sorti du menu de paramètres.
	/// </summary>
	public void ResetCamOrientation()
	{
		CamObjY.transform.rotation = Quaternion.identity; // Regarder devant
		Cam.transform.rotation = Quaternion.identity;
	}
	private void FixedUpdate()
	{

		/***************** MOUVEMENT DU PERSONNAGE PRINCIPAL *****************************/

		// Récupération des inputs de déplacements
		var rawH = (IsShowingOptions || MustDisableMouse) ? 0 : Input.GetAxis("Horizontal");
		var rawV = (IsShowingOptions || MustDisableMouse) ? 0 : Input.GetAxis("Vertical");

		// On calcule le mouvement à appliquer, soit le vecteur représentant le mouvement du personnage
		var finalPosition = rigidbody.position;

		// Calcul des vitesses smooth
		_currentSpeedH = Mathf.Lerp(_currentSpeedH, rawH * Speed, Time.deltaTime * SmoothDisplacements);
		_currentSpeedV = Mathf.Lerp(_currentSpeedV, rawV * Speed, Time.deltaTime * SmoothDisplacements);

		// On utilise la caméra, et pas cameraYObject, car sinon le déplacement se fait relativement à la rotation de base
		var fwdCam = Cam.transform.forward;
		fwdCam.y = 0; // On ne veut pas que le personnage s'aplatisse
		fwdCam.Normalize();
		// Pareil pour le side
		var sideCam = Cam.transform.right;
		sideCam.y = 0;
		sideCam.Normalize();

		// Et on ajoute chaque mouvement à la direction de notre choix
		// On y va dans NOTRE direction forward
		finalPosition += _currentSpeedV * fwdCam;
		// On y va dans NOTRE direction side
		finalPosition += _currentSpeedH * sideCam;


		/********************** Changer la hauteur du personnage -> caméra ******************************/
        RaycastHit hitResult;
		if(Physics.Raycast(rigidbody.position, Vector3.down, out hitResult, float.PositiveInfinity))
			_targetHeight = hitResult.point.y + DecalHeight;

		// Actualisation de la hauteur de la cam
		_currentHeight = Mathf.Lerp(_currentHeight, _targetHeight, Time.deltaTime*SmoothHeightChange);

		// On applique la hauteur à notre position
		finalPosition.y = _currentHeight;
	
		rigidbody.MovePosition(finalPosition); // On applique le mouvement

		/************************* MOUVEMENT CAM RELATIF A LA SOURIS *******************************/

		var rawMouseX = (IsShowingOptions || MustDisableMouse) ? 0 : Input.GetAxis("Mouse X");
		var rawMouseY = (IsShowingOptions || MustDisableMouse) ? 0 : Input.GetAxis("Mouse Y");

		// Déplacer l'axe vertical relatif à la position de la souris
		CamObjY.transform.Rotate(Vector3.up, rawMouseX * RatioRotation.x);
		// Déplacer l'axe horizontal relatif à la position de la souris
		Cam.transform.Rotate(Cam.transform.right, -rawMouseY * RatioRotation.y, Space.World);

		// Annuler la rotation si l'angle de vue sort des limites
        if ((Cam.transform.rotation.eulerAngles.x < 300f && Cam.transform.rotation.eulerAngles.x > 200f) || (Cam.transform.rotation.eulerAngles.x > 0f && Cam.transform.rotation.eulerAngles.x < 250f && Cam.transform.rotation.eulerAngles.x > 60f))
            Cam.transform.Rotate(Cam.transform.right, rawMouseY * RatioRotation.y, Space.World);
	}
}
