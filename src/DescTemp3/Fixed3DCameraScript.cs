using UnityEngine;

namespace DescTemp3
{
/// <summary>
/// Marker component for the camera that holds the description's 3D model.
/// </summary>
public class Fixed3DCameraScript : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}

}
}
