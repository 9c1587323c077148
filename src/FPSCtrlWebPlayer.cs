using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class FPSCtrlWebPlayer : MonoBehaviour
{
	private float currentHeight;
	private float targetHeight;
	private float currentSpeedH;
	private float currentSpeedV;

	public Camera cam;
	public GameObject camObjY;
	public bool constantDisplacement = false;
	public float decalHeight = 1f;
	public float speed = 1f;
	public float smoothHeightChange = 1f;
	public float smoothDisplacements = 1f;
	public float ratioRotationX = 1f;
	public float ratioRotationY = 1f;
	public float ratioConstantRotationX = 5f;
	public float ratioConstantRotationY = 3f;

	private void Start()
	{
		// On défini une hauteur de base pour la caméra
		currentHeight = rigidbody.position.y;
	}

	private void FixedUpdate()
	{
		/***************** MOUVEMENT DU PERSO *****************************/

		// Récupération des inputs de déplacements
		var rawH = Input.GetAxis("Horizontal");
		var rawV = Input.GetAxis("Vertical");

		// On calcule le mouvement à appliquer, soit le vecteur représentant le mouvement du personnage
		var finalPosition = rigidbody.position;

		// Calcul des vitesses smooth
		currentSpeedH = Mathf.Lerp(currentSpeedH, rawH * speed, Time.deltaTime * smoothDisplacements);
		currentSpeedV = Mathf.Lerp(currentSpeedV, rawV * speed, Time.deltaTime * smoothDisplacements);

		// On utilise la caméra, et pas l'objet CameraYObject, car sinon le déplacement relatif se fait par rapport à son origine
		var fwdCam = cam.transform.forward;
		fwdCam.y = 0; // On ne veut pas que le personnage s'aplatisse
		fwdCam.Normalize();
		// Pareil pour le side
		var sideCam = cam.transform.right;
		sideCam.y = 0;
		sideCam.Normalize();

		// Et on ajoute chaque mouvement à la direction de notre choix
		// On y va dans NOTRE direction forward
		finalPosition += currentSpeedV * fwdCam;
		// On y va dans NOTRE direction side
		finalPosition += currentSpeedH * sideCam;
		
        RaycastHit hitResult;
        if(Physics.Raycast(rigidbody.position, Vector3.down, out hitResult, float.PositiveInfinity))
			targetHeight = hitResult.point.y + decalHeight;

		// Actualisation de la hauteur du cam
		currentHeight = Mathf.Lerp(currentHeight, targetHeight, Time.deltaTime * smoothHeightChange);
	
		finalPosition.y = currentHeight; // On applique la hauteur à notre position

		rigidbody.MovePosition(finalPosition); // On applique le mouvement



		/***************** MOUVEMENT CAM *****************************/

		float rawMouseX = 0f, rawMouseY = 0f;
		if(Input.GetMouseButton(0))
		{
			if(!constantDisplacement)
			{
				rawMouseX = Input.GetAxis("Mouse X");
				rawMouseY = Input.GetAxis("Mouse Y");
			}
			else
			{
				rawMouseX = -(Screen.width/2f - Input.mousePosition.x) * ratioConstantRotationX * 0.0001f;
				rawMouseY = -(Screen.height/2f - Input.mousePosition.y) * ratioConstantRotationY * 0.0001f;
			}
		}

		// Deplacer l'axe vertical relatif à la position de la souris
		camObjY.transform.Rotate(Vector3.up, rawMouseX * ratioRotationX);
		// Deplacer l'axe horizontal relatif à la position de la souris
		cam.transform.Rotate(cam.transform.right, -rawMouseY * ratioRotationY, Space.World);

		// Annuler la rotation si l'angle de vue sort des limites
		if ((cam.transform.rotation.eulerAngles.x < 300f && cam.transform.rotation.eulerAngles.x > 200f) || (cam.transform.rotation.eulerAngles.x > 0f && cam.transform.rotation.eulerAngles.x < 250f && cam.transform.rotation.eulerAngles.x > 60f))
			cam.transform.Rotate (cam.transform.right, rawMouseY * ratioRotationY, Space.World);
	}
}
