/*
 * Each frame this copies the main camera's rotation when faceMain is set, and otherwise turns the
 * object toward world point (tx, ty, tz).
 */
using UnityEngine;

public class BillBoard : MonoBehaviour
{
    public float tx = 0;
    public float ty = 0;
    public float tz = 0;

    public bool faceMain = false;

    // Use this for initialization
    void Start ()
    {
    }
    
    void Update ()
    {
        if (faceMain) {
            transform.rotation = Camera.main.transform.rotation;
        } else {
            transform.LookAt (new Vector3 (tx, ty, tz));
        }
    }
}
