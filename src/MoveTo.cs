/*
 * Stores three fixed positions in posArray when the object starts; Update does nothing each frame.
 */
using UnityEngine;

public class MoveTo : MonoBehaviour
{
    public Transform goal;
    
    private int idx = 0;

    private Vector3[] posArray = new Vector3[3];


	void Start ()
    {
        posArray[0] = new Vector3(3, 0, 1.54f);
        posArray[1] = new Vector3(2.55f,0, -9.2f);
        posArray[2] = new Vector3(-11.9f, 0, -3.04f);
	}
	
	void Update ()
    {
	}
}
