// Stand-in for the blur image effect on a camera (no image is processed here): only its enabled flag.
using UnityEngine;

public class BlurEffect : MonoBehaviour
{
}
