using UnityEngine;

namespace BrataRen.MergeKingdom.Controllers
{
    /// <summary>
    /// A camera over the world; looking at a position moves the camera there.
    /// </summary>
    public class CameraController
    {
        public Camera Camera { get; private set; }

        public CameraController(Camera camera)
        {
            Camera = camera;
        }

        public Vector2 LookAtPosition
        {
            get { return Camera.transform.position; }
            set { Camera.transform.position = new Vector3(value.x, value.y, Camera.transform.position.z); }
        }
    }

    /// <summary>
    /// Holds the camera controller in use.
    /// </summary>
    public class CameraContainerController
    {
        public CameraController activeController;

        public CameraContainerController()
        {
            activeController = new CameraController(new GameObject("Main Camera").AddComponent<Camera>());
        }
    }
}
