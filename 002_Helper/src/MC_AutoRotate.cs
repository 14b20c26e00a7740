using UnityEngine;


//Just a quick rotation script
public class MC_AutoRotate : MonoBehaviour {
    public Vector3 rotation;

    void Update () {
        // Rotation is degrees per second per axis; scaling by frame time keeps speed independent
        // of frame rate.
        transform.Rotate(rotation * Time.deltaTime);
    }
}
